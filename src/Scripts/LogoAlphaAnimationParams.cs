using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// ロゴのアルファ値アニメーション用のクラス
/// </summary>
[Serializable]
public class LogoAlphaAnimationParams
{
	/// <summary>
	/// 透過にかける時間
	/// </summary>
	public float duration;

	public LogoAlphaAnimationParams(){}
}
