using System;
using System.Collections.Generic;

using RenveBex.Torque.Core;
using Microsoft.Xna.Framework;

namespace SwordFish.GameUtil
{
	/// <summary>
	/// Used to group tasks and execute them at a time defined by you.
	/// Allows the distribution of a mathematical intensive task over a period of time.
	/// </summary>
	public class AsyncTaskManager : SwordFishXNAComponent
	{
		public const string DEFAULT_TASKLIST = "DEFAULT TASKLIST";

		/// <summary>
		/// A named group of tasks; new tasks wait in a pending list and join the main list at the
		/// next unpaused Update.
		/// </summary>
		private class AsyncTaskList
		{
			List<AsyncTaskInfo> _tasks;	// Tasks to execute
			List<AsyncTaskInfo> _pendingTasks;	// Tasks added since the last update
			bool _autoUpdate;			// Whether or not to automatically execute it on each tick.
			bool _paused;				// If paused, will not update.

			public bool AutoUpdate
			{
				get { return _autoUpdate; }
			}

			public bool Paused
			{
				get { return _paused; }
				set { _paused = value; }
			}

			// Creates a list where tasks can be added
			public AsyncTaskList(bool autoUpdate)
			{
				_autoUpdate = autoUpdate;
				_tasks = new List<AsyncTaskInfo>();
				_pendingTasks = new List<AsyncTaskInfo>();
			}

			/// <summary>
			/// Adds a task and gets a result handle back in return.
			/// The task in question must be an implementation of the IEnumerator interface with the generic type AsyncTaskStatus.
			/// The name is strictly for debugging purposes.</summary>
			/// <param name="task">The description of the task to do.</param>
			/// <param name="taskName">The name of the task, used for debugging sake.</param>
			/// <param name="callback">The method that will be called once the task has finished, returning an AsyncTaskResult.</param>
			/// <param name="asyncObject">Object this task pertains to (optional), returned with the async result when the task is done executing.</param>
			/// <param name="startImmediately">If we should execute the first sequence of the task immediately or not.</param>
			public AsyncTaskResult AddTask(IEnumerator<AsyncTaskStatus> task, string taskName, AsyncCallback callback, object asyncObject, bool startImmediately)
			{
				AsyncTaskInfo ati = new AsyncTaskInfo(task, taskName, callback, asyncObject);
				// The task goes to the pending list even when it starts now, so an Update that is
				// iterating _tasks is never modified.
				_pendingTasks.Add(ati);

				// Initial start of task execution since it eventually executes the first yield return statement of the task.
				if (startImmediately)
				{
					// A task that finishes on its first step is flagged at once, which completes
					// its result and runs its callback before AddTask returns.
					if (!ati.Task.MoveNext())
						ati.MarkForDisposal = true;
				}
				return ati.TaskResult;
			}

			/// <summary>This attempts to kill the first matching task based on the name passed in and the matcher supplied.
			/// If the function succeeds it returns true. If the task doesn't exist, this function returns false.
			/// You may supply your own matcher function to find tasks more easily. To see the default functionality, see <see cref="TaskNameWildcardMatcher"/>.</summary>
			public bool KillFirstMatchingTask(StringPatternMatcher matcher, string pattern)
			{
				foreach (AsyncTaskInfo ti in _tasks)
				{
					if (!ti.MarkForDisposal && matcher(ti.Name, pattern))
					{
						// Killing only flags the task and fires its completion callback; Dispose
						// and removal happen at the next unpaused Update of this list.
						ti.MarkForDisposal = true;
						return true;
					}
				}

				foreach (AsyncTaskInfo ti in _pendingTasks)
				{
					if (!ti.MarkForDisposal && matcher(ti.Name, pattern))
					{
						ti.MarkForDisposal = true;
						return true;
					}
				}

				return false;
			}

			/// <summary>This attempts to kill any matching tasks based on the name passed in and the matcher supplied.
			/// If the function succeeds it returns true. If no matching tasks exist, this function returns false.
			/// You may supply your own matcher function to find tasks more easily. To see the default functionality, see <see cref="TaskNameWildcardMatcher"/>.</summary>
			public bool KillAllMatchingTasks(StringPatternMatcher matcher, string pattern)
			{
				bool ret = false;

				foreach (AsyncTaskInfo ti in _tasks)
				{
					if (matcher(ti.Name, pattern))
					{
						ti.MarkForDisposal = true;
						ret = true;
					}
				}

				foreach (AsyncTaskInfo ti in _pendingTasks)
				{
					if (matcher(ti.Name, pattern))
					{
						ti.MarkForDisposal = true;
						ret = true;
					}
				}

				return ret;
			}

			/// <summary>Kills every single registered task.</summary>
			public void KillAllTasks(bool disposeTasksImediately)
			{
				foreach (AsyncTaskInfo ti in _tasks)
					ti.MarkForDisposal = true;

				foreach (AsyncTaskInfo ti in _pendingTasks)
					ti.MarkForDisposal = true;

				if (disposeTasksImediately)
				{
					// Clears the pause so the flagged tasks are really disposed, then restores it.
					bool paused = _paused;
					_paused = false;
					Update();
					_paused = paused;
				}
			}

			/// <summary>Returns whether or not any tasks are pending execution. Tasks may exist but be inactive at the same time.</summary>
			public bool HasTasks()
			{
				// Counts flagged tasks that have not yet been removed, so this can be true while
				// HasActiveTasks is false.
				return (_tasks.Count + _pendingTasks.Count) > 0;
			}

			/// <summary>Determines whether or not a task exists based on a name and a matcher method defined by you (See <see cref="TaskNameWildcardMatcher"/> for an example).</summary>
			public bool HasMatchingTask(StringPatternMatcher matcher, string pattern)
			{
				foreach (AsyncTaskInfo ti in _tasks)
				{
					if (matcher(ti.Name, pattern))
						return true;
				}

				foreach (AsyncTaskInfo ti in _pendingTasks)
				{
					if (matcher(ti.Name, pattern))
						return true;
				}

				return false;
			}

			/// <summary>Determines whether or not an active task exists.</summary>
			public bool HasActiveTasks()
			{
				foreach (AsyncTaskInfo ti in _tasks)
				{
					if (!ti.MarkForDisposal)
						return true;
				}

				foreach (AsyncTaskInfo ti in _pendingTasks)
				{
					if (!ti.MarkForDisposal)
						return true;
				}

				return false;
			}

			/// <summary>Determines whether or not an active task exists based on a name and a matcher method defined by you (See <see cref="TaskNameWildcardMatcher"/> for an example).</summary>
			public bool HasMatchingActiveTask(StringPatternMatcher matcher, string pattern)
			{
				foreach (AsyncTaskInfo ti in _tasks)
				{
					if (!ti.MarkForDisposal && matcher(ti.Name, pattern))
						return true;
				}

				foreach (AsyncTaskInfo ti in _pendingTasks)
				{
					if (!ti.MarkForDisposal && matcher(ti.Name, pattern))
						return true;
				}

				return false;
			}

			/// <summary>Updates all tasks registered by repeatedly calling MoveNext until all tasks have ended.</summary>
			public void Update()
			{
				// If paused, we don't want to execute any task sequences
				if (_paused)
					return;

				{
					// We want to check the pending list as well.
					if (_pendingTasks.Count > 0)
					{
						// Pending tasks are merged first, so a task added without starting gets
						// its first step in this same update.
						foreach (AsyncTaskInfo ti in _pendingTasks)
							_tasks.Add(ti);
						_pendingTasks.Clear();
					}

					// We don't want to remove the task while iterating. We use a lazy evaluation disposal scheme.
					List<AsyncTaskManager.AsyncTaskInfo> taskInfoToDispose = null;

					// A task flagged during this pass is disposed only on the next update, and a
					// callback that adds tasks puts them in the pending list. The pass walks a copy,
					// since a callback that kills this list's tasks at once changes the list.
					foreach (AsyncTaskInfo ti in _tasks.ToArray())
					{
						// We will remove them later
						if (ti.MarkForDisposal)
						{
							if (taskInfoToDispose == null)
								taskInfoToDispose = new List<AsyncTaskManager.AsyncTaskInfo>();
							taskInfoToDispose.Add(ti);
						}
						// Otherwise we just iterate forward as normal.
						else
						{
							// Each live task advances by exactly one yield per update; finishing
							// marks it for disposal and fires its callback.
							if (!ti.Task.MoveNext())
								ti.MarkForDisposal = true;
						}
					}

					// Remove the dead tasks.
					if (taskInfoToDispose != null)
					{
						foreach (AsyncTaskInfo ti in taskInfoToDispose)
						{
							// We dispose of the task here.
							ti.Task.Dispose();
							_tasks.Remove(ti);
						}
					}
				}
			}
		}

		private Dictionary<string, AsyncTaskList> _taskLists;

		public AsyncTaskManager(Game game) : base(game)
		{
			_taskLists = new Dictionary<string, AsyncTaskList>();

			// The default list always exists and updates on every tick, which null list names in
			// AddTask rely on.
			NewTaskList(DEFAULT_TASKLIST, true);
		}

		/// <summary>
		/// Adds a new tasklist
		/// </summary>
		/// <param name="listName">The name of the new list.</param>
		/// <param name="autoUpdate">Whether the list is updated automatically on each tick.</param>
		/// <returns>False if a list with that name already exists.</returns>
		public bool NewTaskList(string listName, bool autoUpdate)
		{
			if (_taskLists.ContainsKey(listName))
				return false;

			_taskLists.Add(listName, new AsyncTaskList(autoUpdate));

			return true;
		}

		/// <summary>
		/// Remove a task list.
		/// Kills and disposes of all its tasks first.
		/// </summary>
		/// <param name="listName">The name of the list to remove.</param>
		/// <returns>False if no list with that name exists.</returns>
		public bool RemoveTaskList(string listName)
		{
			if (!_taskLists.ContainsKey(listName))
				return false;

			// Tasks are disposed before the list is dropped so none is left undisposed.
			KillAllTasks(listName, true);
			_taskLists.Remove(listName);

			return true;
		}

		/// <summary>Pauses/unpauses a task list</summary>
		/// <param name="listName">The name of the list to pause or unpause.</param>
		public void PauseTaskList(string listName, bool pause)
		{
			AsyncTaskList list;
			if (_taskLists.TryGetValue(listName, out list))
				list.Paused = pause;
		}

		/// <summary>Adds a task to a specific list and gets a result handle back in return, which you can use to determine if the task is finished.</summary>
		/// <param name="task">The description of the task to do.</param>
		/// <param name="taskName">The name of the task, used for debugging sake.</param>
		/// <param name="listName">The list of tasks to add a new task to. If null, it will use the default task list.</param>
		/// <param name="callback">The method that will be called once the task has finished, returning an AsyncTaskResult.</param>
		/// <param name="asyncObject">Object this task pertains to (optional), returned with the async result when the task is done executing.</param>
		/// <param name="startImmediately">If we should execute the first sequence of the task immediately or not.</param>
		public AsyncTaskResult AddTask(IEnumerator<AsyncTaskStatus> task, string taskName, string listName,
			AsyncCallback callback, object asyncObject, bool startImmediately)
		{
			if (listName == null)
				listName = DEFAULT_TASKLIST;
			// An unknown list name throws KeyNotFoundException here and in the other single-list
			// methods.
			return _taskLists[listName].AddTask(task, taskName, callback, asyncObject, startImmediately);
		}

		/// <summary>Adds a task to a specific list and gets a result handle back in return, which you can use to determine if the task is finished.</summary>
		/// <param name="task">The description of the task to do.</param>
		/// <param name="taskName">The name of the task, used for debugging sake.</param>
		/// <param name="listName">The list of tasks to add a new task to. If null, it will use the default task list.</param>
		/// <param name="startImmediately">If we should execute the first sequence of the task immediately or not.</param>
		public AsyncTaskResult AddTask(IEnumerator<AsyncTaskStatus> task, string taskName, string listName,
			bool startImmediately)
		{
			return AddTask(task, taskName, listName, null, null, startImmediately);
		}

		/// <summary>This attempts to kill the first matching task based on the name passed in and the matcher supplied.
		/// If the function succeeds it returns true. If the task doesn't exist, this function returns false.
		/// You may supply your own matcher function to find tasks more easily. To see the default functionality, see <see cref="TaskNameWildcardMatcher"/>.</summary>
		public bool KillFirstMatchingTask(StringPatternMatcher matcher, string pattern, string listName)
		{
			return _taskLists[listName].KillFirstMatchingTask(matcher, pattern);
		}

		/// <summary>This attempts to kill all matching tasks based on the name passed in and the matcher supplied.
		/// If the function succeeds it returns true. If the task doesn't exist, this function returns false.
		/// You may supply your own matcher function to find tasks more easily. To see the default functionality, see <see cref="TaskNameWildcardMatcher"/>.</summary>
		public bool KillAllMatchingTasks(StringPatternMatcher matcher, string pattern, string listName)
		{
			return _taskLists[listName].KillAllMatchingTasks(matcher, pattern);
		}

		/// <summary>This attempts to kill the first matching task based on the name passed in and the matcher supplied.
		/// If the function succeeds it returns true. If the task doesn't exist, this function returns false.
		/// You may supply your own matcher function to find tasks more easily. To see the default functionality, see <see cref="TaskNameWildcardMatcher"/>.</summary>
		public bool KillFirstMatchingTask(StringPatternMatcher matcher, string pattern)
		{
			foreach (KeyValuePair<string, AsyncTaskList> kvp in _taskLists)
			{
				if (KillFirstMatchingTask(matcher, pattern, kvp.Key))
					return true;
			}

			return false;
		}

		/// <summary>This attempts to kill all matching tasks based on the name passed in and the matcher supplied.
		/// If the function succeeds it returns true. If the task doesn't exist, this function returns false.
		/// You may supply your own matcher function to find tasks more easily. To see the default functionality, see <see cref="TaskNameWildcardMatcher"/>.</summary>
		public bool KillAllMatchingTasks(StringPatternMatcher matcher, string pattern)
		{
			bool ret = false;
			foreach (KeyValuePair<string, AsyncTaskList> kvp in _taskLists)
			{
				if (KillAllMatchingTasks(matcher, pattern, kvp.Key))
					ret = true;
			}
			return ret;
		}

		/// <summary>Kills every single registered task.</summary>
		public void KillAllTasks(string listName, bool disposeTasksImediately)
		{
			_taskLists[listName].KillAllTasks(disposeTasksImediately);
		}

		protected override void ProcessUpdate(GameTime gameTime)
		{
			// Lists created with autoUpdate set to false run only through ExplicitUpdate; paused
			// lists return at once inside Update.
			foreach (KeyValuePair<string, AsyncTaskList> kvp in _taskLists)
			{
				if (kvp.Value.AutoUpdate)
					ExplicitUpdate(kvp.Key);
			}

			base.ProcessUpdate(gameTime);
		}

		/// <summary>Updates a list tasks. This is useful if you want different lists to be scheduled differently.
		/// Not necessary for lists that update automatically.</summary>
		public void ExplicitUpdate(string listName)
		{
			_taskLists[listName].Update();
		}

		/// <summary>Returns whether or not any tasks are pending execution. Tasks may exist but be inactive at the same time.</summary>
		public bool HasTasks(string listName)
		{
			return _taskLists[listName].HasTasks();
		}

		/// <summary>Determines whether or not a task exists based on a name and a matcher method defined by you (See <see cref="TaskNameWildcardMatcher"/> for an example).</summary>
		public bool HasMatchingTask(StringPatternMatcher matcher, string pattern, string listName)
		{
			return _taskLists[listName].HasMatchingTask(matcher, pattern);
		}

		/// <summary>Determines whether or not a task exists based on a name and a matcher method defined by you (See <see cref="TaskNameWildcardMatcher"/> for an example).. This version of the method applies to all task lists..</summary>
		public bool HasMatchingTask(StringPatternMatcher matcher, string pattern)
		{
			foreach (KeyValuePair<string, AsyncTaskList> kvp in _taskLists)
			{
				if (HasMatchingTask(matcher, pattern, kvp.Key))
					return true;
			}

			return false;
		}

		/// <summary>Determines whether or not an active task exists.</summary>
		public bool HasActiveTasks(string listName)
		{
			return _taskLists[listName].HasActiveTasks();
		}

		/// <summary>Determines whether or not an active task exists based on a name and a matcher method defined by you (See <see cref="TaskNameWildcardMatcher"/> for an example).</summary>
		public bool HasMatchingActiveTask(StringPatternMatcher matcher, string pattern, string listName)
		{
			return _taskLists[listName].HasMatchingActiveTask(matcher, pattern);
		}

		/// <summary>Determines whether or not an active task exists, checking every single task list..</summary>
		public bool HasMatchingActiveTask(StringPatternMatcher matcher, string pattern)
		{
			foreach (KeyValuePair<string, AsyncTaskList> kvp in _taskLists)
			{
				if (HasMatchingActiveTask(matcher, pattern, kvp.Key))
					return true;
			}

			return false;
		}
		// The actual meat, each task is stored in an info besides the IEnumerator so that we can track more stuff,
		// like the result, the name, the callback, the current mark for disposal status, etc.
		private class AsyncTaskInfo
		{
			public IEnumerator<AsyncTaskStatus> Task;
			public string Name;
			public AsyncTaskResult TaskResult;
			AsyncCallback _asyncCallBack;

			bool _markForDisposal;

			public AsyncTaskInfo(IEnumerator<AsyncTaskStatus> task, string name, AsyncCallback callback, object userObject)
			{
				Task = task;
				Name = name ?? "";
				TaskResult = new AsyncTaskResult(userObject);
				_markForDisposal = false;
				_asyncCallBack = callback;
			}

			/// <summary>
			/// Setting true completes the result and runs the callback once, when the flag goes
			/// from false to true.
			/// </summary>
			public bool MarkForDisposal
			{
				get
				{
					return _markForDisposal;
				}
				set
				{
					bool wasMarked = _markForDisposal;
					_markForDisposal = value;
					if (_markForDisposal && !wasMarked)
					{
						TaskResult.MarkAsCompleted();
						// Invoke a callback is there is one
						if (_asyncCallBack != null)
							_asyncCallBack(TaskResult);
					}
				}
			}
		}
	}
}
