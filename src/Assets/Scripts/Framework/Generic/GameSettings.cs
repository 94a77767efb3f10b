/*
   ゲームの設定クラス
*/
public class GameSettings
{
	/// <summary>
	/// These are const, so their string values are copied at compile time into any code that
	/// references them.
	/// </summary>
	public const string EFFECT_NAME_GET_ITEM = "itemGetEffect";
	public const string EFFECT_NAME_POP_INGREDIENT = "popIngredientEffect";
	public const string EFFECT_NAME_BOMB = "bombEffect";
	public const string EFFECT_NAME_MITTEN = "mittenEffect";
}
