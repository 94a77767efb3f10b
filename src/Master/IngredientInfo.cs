/*
 * One ingredient row: id, icon index, name and block color.
 */
using UnityEngine;

[System.Serializable]
public class IngredientInfo
{
    public int ingredientId;
    public int iconIndex;
    public string name;
    public BlockColor blockColor;
}
