/*
 * Base for every grid piece: a block stores the target height its column assigns and falls toward
 * it with clamped gravity. It also carries links to other blocks. ConnectBlock records each link
 * in both blocks, and DFS collects every block reachable through those links. Subclasses override
 * Matchable and IsDestroyableWhenMatchedNearBlock, and run actions through the listener given to
 * SetActionManager.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UniFramework.Extension;

public abstract class Block : MonoBehaviour
{
	public const float GRAVITY = -8000f;
	public event Action<Block> OnDropBlock;

	private float destY;
	private bool isDestroy;

	private SpriteRenderer bgSpriteRenderer;

	private List<BlockConnection> connections = new List<BlockConnection>();

	public string BlockIdentifier { get; set; }

	/// <summary>
	/// 実際のサイズ
	/// </summary>
	/// <value>The size.</value>
	public float Size
	{
		// Scale times texture size; BlockFactory rescales each block so that this equals its
		// blockSize.
		get { return transform.localScale.x * this.size; }
	}

	[SerializeField]
	private float mass = 0.5f;
	[SerializeField]
	private float size = 96f;		// マスクになる画像のテクスチャサイズ

	public float Mass
	{
		get { return this.mass; }
		set { mass = value; }
	}

	public float DestY
	{
		get { return destY; }
		set { destY = value; }
	}

	public int Column { get; set; }
	public bool IsStable { get; set; }

	private IBlockActionListener actionManager;
	private Collider2D touchCollider;

	public Vector3 Position
	{
		get { return transform.position; }
		set { transform.position = value; }
	}

	public BlockConnection[] Connections
	{
		get { return this.connections.ToArray(); }
	}

	public bool OwnerBlock { get; private set; }

	[SerializeField]
	private int blockPoint = 1;
	public int BlockPoint
	{
		get { return blockPoint; }
	}

	public Vector2 Velocity { get; set; }

	protected virtual void Awake()
	{
		bgSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
		touchCollider = this.GetComponent<Collider2D>();
		this.IsStable = true;
	}

	public void ApplyGravity()
	{
		Transform tr = this.transform;
		Vector3 pos = tr.position;

		Vector2 gap = Vector2.zero;

		// Only a block above its target accelerates, and its velocity is clamped to ±5000, which
		// takes about 0.625 seconds of fall at -8000.
		if (pos.y > destY)
		{
			this.Velocity += new Vector2(0, GRAVITY * Time.deltaTime);
			this.Velocity = new Vector2(this.Velocity.x, Mathf.Clamp(this.Velocity.y, -5000, 5000));

			gap = Velocity * Time.deltaTime;

			tr.position = new Vector3(pos.x + gap.x, pos.y + gap.y);
		}

		// Reaching or passing the target, or starting at or below it, snaps the block to destY and
		// zeroes its velocity, which GridColumn reads as landed; z becomes 0.
		if (pos.y + gap.y <= destY)
		{
			tr.position = new Vector2(pos.x, destY);
			this.Velocity = Vector2.zero;
		}
	}

	public void SetActionManager(IBlockActionListener manager)
	{
		this.actionManager = manager;
	}

	public virtual bool IsDestroyableWhenMatchedNearBlock()
	{
		return false;
	}

	/// <summary>
	/// Destroy this instance.
	/// </summary>
	public void Destroy()
	{
		// Only hides the background sprite and stops SetVisible from showing it again; the
		// GameObject stays in the scene.
		this.isDestroy = true;
		bgSpriteRenderer.enabled = false;
	}

	/// <summary>
	/// ブロック表示可否.
	/// </summary>
	public void SetVisible( bool bVisible )
	{
		if( isDestroy == true )
		{
			if( bgSpriteRenderer != null )
			{
				bgSpriteRenderer.enabled = false;
			}
		}
		else
		{
			if( bgSpriteRenderer != null )
			{
				bgSpriteRenderer.enabled = bVisible;
			}
		}
	}

	public void SetColliderEnable(bool enable)
	{
		if (this.touchCollider.enabled != enable)
		{
			this.touchCollider.enabled = enable;
		}
	}

	public void InvokeOnDropBlock()
	{
		if (OnDropBlock != null)
		{
			OnDropBlock(this);
		}
	}

	public virtual bool Matchable(Block block)
	{
		return false;
	}

	public void SetX(float x)
	{
		transform.SetX(x);
	}

	protected void RunAction(BaseAction action)
	{
		// SetActionManager must have been called first.
		this.actionManager.RunAction(action, this);
	}

	public void ConnectBlock(int col, int row, Block block)
	{
		// Only a block that calls ConnectBlock while it has no links becomes owner. The other
		// block gets a reverse link with negated offsets, e.g. (1, 0) here and (-1, 0) there.
		if (this.connections.Count == 0)
		{
			this.OwnerBlock = true;
		}

		this.connections.Add(new BlockConnection(col, row, block));
		block.connections.Add(new BlockConnection(-col, -row, this));
	}

	public List<Block> DFS()
	{
		List<Block> blocks = new List<Block>();
		Stack<Block> stack = new Stack<Block>();
		stack.Push(this);

		while (stack.Count != 0)
		{
			Block block = stack.Pop();
			// A block can be pushed more than once before it is visited, so the check on pop skips
			// repeats. The result starts with this block and holds every block reachable from it.
			if (blocks.Contains(block))
			{
				continue;
			}

			blocks.Add(block);

			foreach (BlockConnection connection in block.connections)
			{
				if (blocks.Contains(connection.dest) == false)
				{
					stack.Push(connection.dest);
				}
			}
		}

		return blocks;
	}
}
