/*
 * Centers a short row of grid children by setting the spring panel's target x. Rows longer than
 * four children are reset to x = 0 instead.
 */
using UnityEngine;

public class CenterItems : MonoBehaviour
{
	public GameObject grid;
	public SpringPanel springPanel;
    public UIScrollView scroll;
    private int CenterChildrenEdge = 4;
		
	public void Center()
	{
		// More than CenterChildrenEdge children leaves the row scrolled to zero and the spring
		// panel untouched.
		if (grid.transform.childCount > CenterChildrenEdge)
		{
		    springPanel.target.x = 0;
            return;
		}
        
		// Integer division runs before RoundToInt, so the middle index rounds down: 3 children
		// give 1, 4 give 2.
		int center = Mathf.RoundToInt(grid.transform.childCount / 2);
    		
		int i = 0;
		Transform centerChild = null;
		foreach (Transform child in grid.transform)
		{
			if (i == center)
			{
				centerChild = child;
				break;
			}
			i++;
		}
        
		if(centerChild == null)
		    return;
        
		UIWidget widget = centerChild.GetComponent<UIWidget>();
        
		if(widget == null)
		    return;
		    
		Bounds bound = widget.CalculateBounds();
    		
		// With 3 children and a half-width of 50: 50 * (4 + 1 - 3) + 25 = 125.
		float centerChildPos = bound.extents.x * (CenterChildrenEdge + 1 - grid.transform.childCount) +  bound.extents.x / 2;
		
		springPanel.target.x = centerChildPos;
		springPanel.enabled = true;
	}
}
