  /*
   * Turns reward grants into a queue of flying icons. Setup queues a batch whose icon count is the
   * square root of the amount, and Update works only on the head batch, spawning one icon through
   * SetElement every 0.05 seconds. Each icon is placed near the batch's start point and given the
   * target transform matching its Type. Once the batch's count reaches zero and the newest icon
   * reports RandomMovement false, every icon of the batch starts its animation together and the
   * next batch begins.
   */
  using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class CollectItemManager : MonoBehaviour
{
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static CollectItemManager Instance;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject[] CollectItems;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject Parent;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public Transform[] Targets;

	private float lootTime;
	/// <summary>
	/// First-in, first-out queue of batches; only index 0 is ever read or changed.
	/// </summary>
	private readonly List<ItemData> collectedItems = new List<ItemData>();
	private readonly List<GameObject> items = new List<GameObject>();


	/// <summary>
	/// A struct, so Update copies an element out, edits it and writes it back to change the list.
	/// </summary>
	private struct ItemData
	{
		public int Amount;
		public string Picture;
		public Vector2 StartPosition;
		public Type Type;
		public bool ItemCollectAnimation;
	}

	public enum Type
	{
		resourceItem,
		coinsItem,
		xpItem,
		settlerItem
	}

	public void SetElement()
	{
		var lootItem = Instantiate(this.CollectItems[0], new Vector3(), new Quaternion())
			as GameObject;
		lootItem.transform.SetParent(this.Parent.transform);
		lootItem.transform.localScale = new Vector3(1f, 1f, 1f);

		// Reads the head batch, so call this only while collectedItems is non-empty.
		var pos = this.collectedItems[0].StartPosition;
		var randomX = UnityEngine.Random.Range(-0.2f, 0.2f);
		var randomY = UnityEngine.Random.Range(-0.2f, 0.2f);
		lootItem.transform.position = new Vector3(pos.x + randomX, pos.y + randomY, 0f);

		lootItem.GetComponent<CollectItem>().SetItemeData(this.collectedItems[0].Picture, this.Targets[(int)this.collectedItems[0].Type]);
		lootItem.name = "CollectItem_" + this.collectedItems[0].Amount;

		this.items.Add(lootItem);
	}

	public void Setup(string picture, int amount, Vector3 startPosition, Type type)
	{
		if (amount <= 0)
		{
			return;
		}

		ItemData data;
		// The icon count grows with the square root: amount 10 gives ceil(3.16) = 4 icons; amount
		// 3000 gives 55, capped to 50.
		data.Amount = Mathf.CeilToInt(Mathf.Sqrt(amount));
		if (data.Amount > 50)
		{
			data.Amount = 50;
		}

		data.Picture = picture;
		data.StartPosition = UICamera.mainCamera.ScreenToWorldPoint(startPosition);
		data.Type = type;
		data.ItemCollectAnimation = true;

		// A zero timer makes the next Update spawn an icon at once.
		this.lootTime = 0f;
		this.collectedItems.Add(data);
	}

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	private void Update()
	{
		if (this.collectedItems.Count > 0)
		{
			if (this.collectedItems[0].ItemCollectAnimation)
			{
				if (this.collectedItems[0].Amount > 0)
				{
					this.lootTime -= Time.deltaTime;
					if (this.lootTime <= 0f)
					{
						SetElement();
						ItemData data = this.collectedItems[0];
						data.Amount--;
						this.collectedItems[0] = data;
						// Spaces later icons 0.05 seconds apart.
						this.lootTime = 0.05f;
					}
				}
				else
				{
					if (this.items.Count > 0)
					{
						// Only the newest icon is checked before every icon of the batch is
						// released.
						if (!this.items[this.items.Count - 1].GetComponent<CollectItem>().RandomMovement)
						{
							var item = this.collectedItems[0];
							item.ItemCollectAnimation = false;
							this.collectedItems[0] = item;
							for (var i = 0; i < this.items.Count; i++)
							{
								this.items[i].GetComponent<CollectItem>().StartAnimation();
							}

							// Clear before dequeuing so the next batch starts with an empty icon
							// list.
							this.items.Clear();
							this.collectedItems.RemoveAt(0);
						}
					}
				}
			}
		}
	}
}
