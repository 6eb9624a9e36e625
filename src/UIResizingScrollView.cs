/*
 * A scroll view whose children shrink as they move away from the centre. On the first added
 * element it builds a child UITable, and it parents each added widget under that table with its
 * own TweenScale. Whenever scrollbars update, it measures each element's horizontal distance from
 * the view centre. Inside a central band the element keeps full size, and beyond it the size
 * shrinks linearly to ElementSizeAtBorder at the edge. The change is applied through the widget's
 * TweenScale. Start only warns when the settings fall outside their expected ranges.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode()]
public class UIResizingScrollView : UIScrollView
{
    private UITable table;

    // Element scale when the element is in the scrollview edge.
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] 
    public float ElementSizeAtBorder = 0.4f;

    // This is the width of the vertical area that will contain elements with regular size.
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")] 
    public float RegularSizeWidth = 0.4f;
    private List<UIWidget> elements = new List<UIWidget>();

    /*******************************
     *         Public Methods      *
     *******************************/
    public void AddElement(UIWidget element)
	{		
		// The table is created lazily, and the elements list stays empty until then, so
		// UpdateScrollbars does not reach the table before the first AddElement.
		if (table == null)
		{
			this.AddGrid();
		}
		
		this.elements.Add(element);
		this.AdjustWidget(element);
		// Asks the table to lay out its children again so the new widget gets a position.
		table.repositionNow = true;
    }
    
    public override void UpdateScrollbars(bool recalculateBounds)
	{
        foreach (var element in this.elements)
        {
            var viewCenterX = this.GetComponent<UIPanel>().GetViewSize().x * 0.5f;
            var centerRegularX = viewCenterX * RegularSizeWidth;
            var borderSizeX = viewCenterX - centerRegularX;
            // Distance past the central band, using the element position plus the scroll view and
            // table offsets. Example: a view 1000 wide gives viewCenterX 500, and with
            // RegularSizeWidth 0.4 that gives centerRegularX 200 and borderSizeX 300.
            var centerDistance = Mathf.Abs(element.transform.localPosition.x + this.transform.localPosition.x + table.transform.localPosition.x) - centerRegularX;

            // Clamping keeps elements inside the band at full size and stops shrinking past the
            // border.
            if (centerDistance < 0)
            {
                centerDistance = 0;
            }
            else if (centerDistance > borderSizeX)
            {
                centerDistance = borderSizeX;
            }
    
            // Maps the clamped distance linearly from 1 at the band edge to ElementSizeAtBorder at
            // the border. Example: ElementSizeAtBorder 0.4 and centerDistance 150 of 300 give 1 -
            // 0.5 * 0.6 = 0.7.
            var scale = 1f - ((centerDistance / borderSizeX) * (1f - ElementSizeAtBorder));

            // A tween starts only when the x scale actually differs, which avoids restarting it on
            // every scrollbar update.
            if (Mathf.Abs(scale - element.transform.localScale.x) > float.Epsilon)
            {
                element.GetComponent<TweenScale>().from = element.transform.localScale;
                element.GetComponent<TweenScale>().to = new Vector3(scale, scale, 1f);
                element.GetComponent<TweenScale>().PlayForward();
            }
        }
    }

    /*******************************
	 *           Privates           *
	 *******************************/
    private void AddGrid()
	{
        // Create an empty UITable and put it inside the UIScrollView
        var objectTable = new GameObject("Table");
        objectTable.transform.parent = this.transform;
        objectTable.transform.localScale = new Vector3(1f, 1f, 1f);
        objectTable.transform.localPosition = new Vector3(0f, 0f, 0f);
        this.table = objectTable.AddComponent(typeof(UITable)) as UITable;

        // Configure the UITable
        this.table.columns = 0;
        this.table.hideInactive = false;
        this.table.keepWithinPanel = true;
	}
	
	private void AdjustWidget(UIWidget widget)
	{
        widget.transform.parent = this.table.transform;
        widget.transform.localScale = new Vector3(1f, 1f, 1f);
        widget.transform.localPosition = new Vector3(0f, 0f, 0f);

        var tweenScaleComponent = widget.gameObject.AddComponent(typeof(TweenScale)) as TweenScale;
        tweenScaleComponent.updateTable = true;
        // Zero duration makes each scale change take effect at once, and updateTable lets the
        // parent table reposition around the new size.
        tweenScaleComponent.duration = 0f;
	}

    private void Start()
    {
        // Out-of-range values are only reported, not clamped.
        if (this.ElementSizeAtBorder < 0.01f || this.ElementSizeAtBorder > 1f)
        {
            Debug.LogWarning("The ElementSizeAtBorder in the UIResizingScrollView should not be less than 0.01 or more than 1");
        }

        if (this.RegularSizeWidth < 0 || this.RegularSizeWidth > 1f)
        {
            Debug.LogWarning("The RegularSizeWidth in the UIResizingScrollView should not be less than 0 or more than 1");
        }
    }
}
