/*
 * Abstract component that builds a Block from factory and color.
 */
using UnityEngine;

public abstract class BlockGenerator : MonoBehaviour
{
    public abstract Block Generate(BlockFactory factory, BlockColor color);

}
