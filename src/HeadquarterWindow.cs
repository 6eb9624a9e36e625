/*
 * Fills a scrollable grid in the headquarters window with either a unit list or a spell list, and
 * two tabs switch between them. Init always resets to the unit view. It shows the tab strip only
 * when spells are owned or the pending payment item is a spell. SetUnits and SetSpells each
 * destroy the items tracked in resources, rebuild from the FightingUnits or FightingSpells
 * singletons, swap the tab sprites and start SetupScrollbar. isUnitOverview records which view is
 * showing, so clicking the tab that is already active does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics.CodeAnalysis; // SuppressMessage

public class HeadquarterWindow : MonoBehaviour
{
	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public static HeadquarterWindow SP;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public UIGrid ArmyGrid;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject ArmyPrefab;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject SpellPrefab;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject ContentObject;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject Scrollbar;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject Scrollview;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public GameObject Tabs;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public UISprite TabSpells;

	[SuppressMessage(
		"StyleCop.CSharp.MaintainabilityRules",
		"SA1401:FieldsMustBePrivate",
		Justification = "Reviewed.")]
	public UISprite TabUnits;

	/// <summary>
	/// Holds every grid item spawned by SetUnits or SetSpells; it is destroyed and cleared before
	/// each rebuild so units and spells never mix in the grid.
	/// </summary>
	private List<GameObject> resources = new List<GameObject>();
	/// <summary>
	/// True while the unit list is shown; the guards in SetUnits and SetSpells compare against it
	/// to skip redundant rebuilds.
	/// </summary>
	private bool isUnitOverview;

	/// <summary>
	/// Orders units by Number, largest first: for Numbers 5 and 2, Compare returns -1, so 5 sorts
	/// ahead.
	/// </summary>
	private class AmountComparer : IComparer<FightingUnits.FightingUnitData>
	{
		public int Compare(FightingUnits.FightingUnitData a, FightingUnits.FightingUnitData b)
		{
			if (a.Number == b.Number)
			{
				return 0;
			}

			return a.Number > b.Number ? -1 : 1;
		}
	}

	/// <summary>
	/// Orders units by Level, lowest first: for Levels 1 and 3, Compare returns -1, so level 1
	/// sorts ahead.
	/// </summary>
	private class LevelComparer : IComparer<FightingUnits.FightingUnitData>
	{
		public int Compare(FightingUnits.FightingUnitData a, FightingUnits.FightingUnitData b)
		{
			if (a.Level == b.Level)
			{
				return 0;
			}

			return a.Level > b.Level ? 1 : -1;
		}
	}

	public void Init()
	{
		ContentObject.SetActive(false);
		// Clearing the flag lets the following SetUnits pass its guard, so the unit list is
		// rebuilt even if units were already displayed.
		isUnitOverview = false;
		SetUnits();

		if (FightingSpells.SP.FightingSpellsInformation.Count > 0 ||
			PaymentPackages.SP.PaymentItemIsSpell)
		{
			Tabs.SetActive(true);
		}
		else
		{
			Tabs.SetActive(false);
		}

		// Once the list is built, the loader background is hidden and the content is revealed.
		if (!ContentObject.activeSelf)
		{
			BuildingOverviewWindow.SP.LoaderBG.SetActive(false);
			ContentObject.SetActive(true);
		}
	}

	public void SetInstance()
	{
		if (SP == null)
		{
			SP = this;
		}
	}

	public void SetSpells()
	{
		if (isUnitOverview)
		{
			if (resources.Count > 0)
			{
				resources.ForEach(obj => Destroy(obj));
				resources.Clear();
			}

			Scrollbar.GetComponent<UIScrollBar>().value = 0f;
			isUnitOverview = false;
			TabUnits.spriteName = "tab_n";
			TabSpells.spriteName = "tab_s";

			// The keys are copied into a list so they can be indexed; each one becomes an enabled
			// spell item (second SetData argument true).
			List<int> keys = new List<int>(FightingSpells.SP.FightingSpellsInformation.Keys);
			int i;
			for (i = 0; i < keys.Count; i++)
			{
				GameObject gameObject = Instantiate(SpellPrefab, new Vector3(), new Quaternion()) as GameObject;
				gameObject.transform.parent = ArmyGrid.transform;
				gameObject.transform.localScale = new Vector3(1, 1, 1);
				gameObject.GetComponent<ArmyItem>().SetData(keys[i], true, true);
				// The name takes resources.Count before the Add, giving spell_0, spell_1 and so
				// on.
				gameObject.name = "spell_" + resources.Count;

				resources.Add(gameObject);
			}

			// The last payment item is added as a disabled spell only if it is a spell the player
			// does not own yet and SpellsConfig knows its Id.
			if (PaymentPackages.SP.PaymentItemIsSpell)
			{
				if (!FightingSpells.SP.FightingSpellsInformation.ContainsKey(PaymentPackages.SP.PaymentItem[PaymentPackages.SP.PaymentItem.Count - 1].Id))
				{
					if (FightingSpells.SP.SpellsConfig.ContainsKey(PaymentPackages.SP.PaymentItem[PaymentPackages.SP.PaymentItem.Count - 1].Id))
					{
						GameObject gameObject = Instantiate(SpellPrefab, new Vector3(), new Quaternion()) as GameObject;
						gameObject.transform.parent = ArmyGrid.transform;
						gameObject.transform.localScale = new Vector3(1, 1, 1);
						gameObject.GetComponent<ArmyItem>().SetData(PaymentPackages.SP.PaymentItem[PaymentPackages.SP.PaymentItem.Count - 1].Id, false, true);
						gameObject.name = "spell_" + resources.Count;

						resources.Add(gameObject);
					}
				}
			}

			// Asks the grid to lay out the newly parented children.
			ArmyGrid.repositionNow = true;
			StartCoroutine(SetupScrollbar());
		}
	}

	public void SetUnits()
	{
		if (!isUnitOverview)
		{
			if (resources.Count > 0)
			{
				resources.ForEach(obj => Destroy(obj));
				resources.Clear();
			}

			Scrollbar.GetComponent<UIScrollBar>().value = 0f;
			isUnitOverview = true;
			TabUnits.spriteName = "tab_s";
			TabSpells.spriteName = "tab_n";

			List<FightingUnits.FightingUnitData> haveUnits = new List<FightingUnits.FightingUnitData>();
			List<FightingUnits.FightingUnitData> disabledUnits = new List<FightingUnits.FightingUnitData>();
			int i;
			// Checks unit types 1 through 16. Owned types come from FightingUnitsInformation;
			// every other type is read from UnitsConfig, which must contain it.
			for (i = 1; i < 17; i++)
			{
				if (FightingUnits.SP.FightingUnitsInformation.ContainsKey(i))
				{
					haveUnits.Add(FightingUnits.SP.FightingUnitsInformation[i]);
				}
				else
				{
					disabledUnits.Add(FightingUnits.SP.UnitsConfig[i]);
				}
			}

			// Owned units are ordered by amount and unowned ones by level, and the owned ones are
			// spawned first.
			haveUnits.Sort(new AmountComparer());
			disabledUnits.Sort(new LevelComparer());

			for (i = 0; i < haveUnits.Count; i++)
			{
				GameObject unitItem = Instantiate(ArmyPrefab, new Vector3(), new Quaternion()) as GameObject;
				unitItem.transform.parent = ArmyGrid.transform;
				unitItem.transform.localScale = new Vector3(1, 1, 1);
				// Owned units are created enabled (true); the loop below creates the unowned ones
				// with false.
				unitItem.GetComponent<ArmyItem>().SetData(haveUnits[i].Type, true, false);
				unitItem.name = "unit_" + resources.Count;

				resources.Add(unitItem);
			}

			for (i = 0; i < disabledUnits.Count; i++)
			{
				GameObject unitItem = Instantiate(ArmyPrefab, new Vector3(), new Quaternion()) as GameObject;
				unitItem.transform.parent = ArmyGrid.transform;
				unitItem.transform.localScale = new Vector3(1, 1, 1);
				unitItem.GetComponent<ArmyItem>().SetData(disabledUnits[i].Type, false, false);
				unitItem.name = "unit_" + resources.Count;

				resources.Add(unitItem);
			}

			ArmyGrid.repositionNow = true;
			StartCoroutine(SetupScrollbar());
		}
	}

	/// <summary>
	/// Waits through three end-of-frame points so the grid has repositioned its items before the
	/// scrollbar is shown and resized to the new content.
	/// </summary>
	private IEnumerator SetupScrollbar()
	{
		int i;
		for (i = 0; i < 3; i++)
		{
			yield return new WaitForEndOfFrame();
		}

		Scrollbar.gameObject.SetActive(true);
		Scrollview.GetComponent<UIScrollView>().UpdateScrollbars();
	}
}
