/*
 * On each Init, sets IsNew through the base, then replaces flow with a new T bound to this item.
 */
using UnityEngine;

public class GenericStuff<T> : Stuff where T : ItemFlow, new()
{
	public override void Init(bool isNew)
	{
		base.Init(isNew);
		flow = new T();
		flow.Init(this);
	}
}
