/*
 * Spawns two same-colored blocks, links them, and attaches a connection visual to the first, which
 * is returned.
 */
using UnityEngine;
using SpriteStudioUtility;

public class ChainBlockGenerator : BlockGenerator
{
    public GameObject connectionPrefab;

    public override Block Generate(BlockFactory factory, BlockColor color )
    {
        var parent = factory.BasicSpawn(color);
        var dest = factory.BasicSpawn(color);
        parent.ConnectBlock(0, 1, dest );

        var connection = GameObject.Instantiate(connectionPrefab, parent.transform);
        SpriteStudioUtil.Init(connection);
        // Sits at half the parent's size on local y.
        connection.transform.localPosition = new Vector3(0, parent.Size / 2f, -1);
        
        // Removes this generator's GameObject after building.
        Destroy(this.gameObject);

        return parent;
    }
}
