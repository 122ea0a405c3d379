/*
 * On Start, copies sortIndex into the sortingOrder of this object's Renderer, which sets its draw
 * order; without a Renderer nothing changes.
 */
using UnityEngine;       
						
public class SortingObject : MonoBehaviour {
	public bool isAllowCustom = false;
	
	public int sortIndex;
	private int curIndex;
	private bool isChild = false;
	
	private Renderer r;							
							
	private void Start () {
    	if(r == null) {
        	r = this.GetComponent<Renderer>();
    	}
    							
    	if(r != null) {
        	r.sortingOrder = sortIndex;
    	}
	}
}
