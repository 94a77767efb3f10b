/*
 * Base component for puzzle features, carrying an ActiveFeature switch that subclasses check
 * before acting.
 */
using UnityEngine;

public abstract class Feature : MonoBehaviour {
    public bool ActiveFeature = true;
}
