/*
 * Holds inspector references for one clear-condition label and has no behavior of its own.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LabelClearCondition : MonoBehaviour
{
    public Image icon;
    public Text count;
    public Text clear;
    public Image background;
    public List<BlockColorInfo> info;
}
