using UnityEngine;

/// <summary>
/// 様々な情報を管理するクラスの親
/// </summary>
public class TextInfos : ScriptableObject
{
	/// <summary>
	/// Base for the per-scene text assets. The subclasses add no fields and differ only by asset
	/// type.
	/// </summary>
	public TextInfo[] textInfos;
}
