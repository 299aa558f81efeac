/*
 * Handles releasing a dragged ship or storage item. A drop on the item's own container simply
 * lands, a drop into the ship hold or storage asks for confirmation through the replace window,
 * and a drop into a full hold sends the item back to storage with a message. Start must run first,
 * because it looks up the ship window used for these drops.
 */
using System.Collections;
using UnityEngine;

public class ShipDragDropItem : UIDragDropItem
{
	//отвечает за перетаскивание объектов в трюме корабля и в хранилище
 	public ShipWindow shipWindow;
 	public ShipReplaceWindow shipReplaceWindow;
 	public ShipItem shipItem;

 	protected override void Start()
 	{
 		shipWindow = WindowManager.instance.GetWindow(WindowUtility.shipWindow) as ShipWindow;
 		shipItem = GetComponent<ShipItem>();
 		base.Start();
 	}

    protected override void OnDragDropRelease(GameObject surface)
    {
    	
        if (surface != null)
        {
        	if (surface.tag == tag) // если попытка перетаскивания в родительский контейнер
        	{
        		base.OnDragDropRelease(surface);
        		return;
        	}
        	else if(surface.tag == "ShipContainer") // если попытка перетаскивания в трюм корабля
        	{
        		// A full hold queues a message window and drops the item onto the ship window's
        		// stock container instead.
        		if(Stock.instance.backPackValue >= Stock.instance.backPackLimit)
        		{
                    Hashtable windowInfo = new Hashtable();
                    windowInfo.Add("title", "УПС");
                    windowInfo.Add("message", "Трюм заполнен!");
                    WindowManager.instance.AddWindowToQueue(WindowUtility.simpleWindow, WindowPriority.High, windowInfo);
					base.OnDragDropRelease(shipWindow.stockDropContainer);
					return;
        		}
        		

        		// The ship window keeps the dragged object for the replace window to act on, and
        		// the replace window gets the direction, sid and count.
        		shipWindow.draggedObject = gameObject;
        		Hashtable optParams1 = new Hashtable();
        		optParams1.Add("toShipHold", true);
        		optParams1.Add("sid", shipItem.sid);
        		optParams1.Add("count", shipItem.count);
        		WindowManager.instance.AddWindowToQueue(WindowUtility.shipReplaceWindow, WindowPriority.OverOtherWindows, optParams1);
        	}
        	else if(surface.tag == "StockContainer") // если попытка перетаскивания в хранилище
        	{
        		shipWindow.draggedObject = gameObject;
        		Hashtable optParams2 = new Hashtable();
        		optParams2.Add("toShipHold", false);
        		optParams2.Add("sid", shipItem.sid);
        		optParams2.Add("count", shipItem.count);
        		WindowManager.instance.AddWindowToQueue(WindowUtility.shipReplaceWindow, WindowPriority.OverOtherWindows, optParams2);
        	}
        }
        // Also runs for drops that queued a replace window and for any other surface, including
        // none.
        base.OnDragDropRelease(surface);
        
    }

    public void SetToContainer(GameObject surface)
    {
    	// Lets other code finish the drop onto a chosen surface without the checks above.
    	base.OnDragDropRelease(surface);
    }
}
