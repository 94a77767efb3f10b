using UnityEngine;

// The sprite of a block colour
[System.Serializable]
public class BlockColorInfo
{
	public BlockColor color;
	public Sprite sprite;
}

// Receives the action a block runs (ActionManager)
public interface IBlockActionListener
{
	void RunAction(BaseAction action, Block block);
}
