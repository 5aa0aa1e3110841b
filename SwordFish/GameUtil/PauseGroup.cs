/*
 * Pauses and resumes a set of IPausible items together: Pause(bool) passes the flag to each item
 * in the order they were added. The Add overloads for engine objects wrap each TorqueObject in
 * PausibleTorqueObjectWrapper, which pauses by disabling the object in ProcessList, while
 * PausibleAsyncTaskListWrapper pauses a named async task list.
 */
using System.Collections.Generic;
using RenveBex.Torque.Core;
using RenveBex.Torque.Sim;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using RenveBex.Torque.Rendering;
using RenveBex.Torque.SceneGraph;
using RenveBex.Torque.T2D;

namespace SwordFish.GameUtil
{
public class PauseGroup
{
	private List<IPausible> _items = new List<IPausible>();


	/// <summary>
	/// Duplicates are not checked, so an item added twice receives each Pause call twice.
	/// </summary>
	public void Add(IPausible item)
	{
		_items.Add(item);
	}

	/// <summary>
	/// Wrappers made by the collection overloads are never handed back to the caller, so only Clear
	/// removes them.
	/// </summary>
	public bool Remove(IPausible item)
	{
		return _items.Remove(item);
	}

	public void Clear()
	{
		_items.Clear();
	}

	public void Pause(bool pause)
	{
		int count = _items.Count;
		for (int i = 0; i < count; i++) {
			_items[i].Pause(pause);
		}
	}

	public void Add(List<TorqueObject> objects)
	{
		int count = objects.Count;
		for (int i = 0; i < count; i++) {
			Add(new PausibleTorqueObjectWrapper(objects[i]));
		}
	}

	public void Add(TorqueObject[] objects)
	{
		for (int i = 0; i < objects.Length; i++) {
			Add(new PausibleTorqueObjectWrapper(objects[i]));
		}
	}

	/// <summary>
	/// Elements that are not a TorqueObject, including null, are skipped; the TorqueObject and
	/// T2DSceneObject overloads wrap every element without a check.
	/// </summary>
	public void Add(ISceneContainerObject[] objects)
	{
		for (int i = 0; i < objects.Length; i++) {
			TorqueObject obj = objects[i] as TorqueObject;
			if (obj != null) {
				Add(new PausibleTorqueObjectWrapper(obj));
			}
		}
	}

	public void Add(List<ISceneContainerObject> objects)
	{
		int count = objects.Count;
		for (int i = 0; i < count; i++) {
			TorqueObject obj = objects[i] as TorqueObject;
			if (obj != null) {
				Add(new PausibleTorqueObjectWrapper(obj));
			}
		}
	}

	public void Add(List<T2DSceneObject> objects)
	{
		int count = objects.Count;
		for (int i = 0; i < count; i++) {
			Add(new PausibleTorqueObjectWrapper(objects[i]));
		}
	}

	public void Add(T2DSceneObject[] objects)
	{
		for (int i = 0; i < objects.Length; i++) {
			Add(new PausibleTorqueObjectWrapper(objects[i]));
		}
	}

	public void Add(List<object> objects)
	{
		int count = objects.Count;
		for (int i = 0; i < count; i++) {
			TorqueObject obj = objects[i] as TorqueObject;
			if (obj != null) {
				Add(new PausibleTorqueObjectWrapper(obj));
			}
		}
	}

	public void Add(object[] objects)
	{
		for (int i = 0; i < objects.Length; i++) {
			TorqueObject obj = objects[i] as TorqueObject;
			if (obj != null) {
				Add(new PausibleTorqueObjectWrapper(obj));
			}
		}
	}
}

public class PausibleTorqueObjectWrapper : IPausible
{
	private TorqueObject _torqueObj;

	public PausibleTorqueObjectWrapper(TorqueObject torqueObj)
	{
		_torqueObj = torqueObj;
	}

	public void Pause(bool pause)
	{
		// A pause of true disables the object in the process list, and false enables it again.
		ProcessList.Instance.SetEnabled(_torqueObj, !pause);
	}
}

public class PausibleAsyncTaskListWrapper : IPausible
{
	private string _listName;

	public PausibleAsyncTaskListWrapper(string listName)
	{
		_listName = listName;
	}

	public void Pause(bool pause)
	{
		SwordFishGame.AsyncTasks.PauseTaskList(_listName, pause);
	}
}
}
