/*
 * Used on an object, passes that object to the shared label editor and shows the editor; the
 * object is null if it is not a BaseObject.
 */
using UnityEngine;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Newtonsoft.Json;
using Prinelix.Utilities;
using Prinelix.Crafting;
using Prinelix;

public class InteractiveObject_LABELMAKER : InteractiveObject
{
	public override void UseOnObject(IBase obj)
	{
		Singleton<Labelmaker>.Instance.CurrentObject = obj as BaseObject;
		Singleton<Labelmaker>.Instance.Show();
	}
}
