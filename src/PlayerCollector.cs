using UnityEngine;

/// <summary>
/// Takes the items a Collectable hands it when they touch: the inventory on this object (or below
/// it) and OnCollect listeners are told, then a collectable is collected.
/// </summary>
public class PlayerCollector : MonoBehaviour {

	public event PlayerCollectorHandler OnCollect;

	private IInventoryDelegate _inventory;

	private void Awake () {

		foreach(MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>()){

			if(behaviour is IInventoryDelegate){

				_inventory = (IInventoryDelegate)behaviour;
				break;

			}

		}

	}

	public void Collect (Item item) {

		if(_inventory != null){

			_inventory.OnAddItem(item);

		}

		if(OnCollect != null){

			OnCollect(this, item);

		}

		Collectable collectable = item as Collectable;

		if(collectable){

			collectable.Collect();

		}

	}

}
