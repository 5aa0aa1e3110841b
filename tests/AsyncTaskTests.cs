/*
 * Exercises the game's async task manager through the shared game fixture. Each test creates task
 * lists named List or List2 on the game thread and adds Probe enumerators as tasks. It then steps
 * them, either by running game frames or by calling ExplicitUpdate, and checks step counts,
 * completion callbacks, disposal and pattern-based kills. Most tests remove both lists in a
 * finally block through RemoveLists, so later tests in the "Game" collection do not find them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SwordFish.GameUtil;
using Xunit;

namespace SwordFish.Tests
{
    /// <summary>
    /// Sharing the "Game" collection makes xUnit run these tests one at a time with the other game
    /// test classes, each given the same GameFixture.
    /// </summary>
    [Collection("Game")]
    public class AsyncTaskTests
    {
        private const string List = "t3 tasks";
        /// <summary>
        /// The second list is only used where a kill has to reach across lists.
        /// </summary>
        private const string List2 = "t3 tasks 2";
        private readonly GameFixture _fixture;

        public AsyncTaskTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// A task that counts its steps and ends after the given number; Disposed tells that its
        /// enumerator was finished or disposed.
        /// </summary>
        public class Probe
        {
            /// <summary>
            /// Steps counts every MoveNext call, including the one that ends the task, so tests can
            /// read exactly how often a task was stepped.
            /// </summary>
            public int Steps;
            public bool Disposed;

            public IEnumerator<AsyncTaskStatus> Run(int length)
            {
                try
                {
                    // Pre-incrementing means that with length 1 the first MoveNext sets Steps to 1
                    // and leaves the loop without yielding, so the task ends on its first step;
                    // with length 10 the tenth call ends it.
                    while (++Steps < length)
                        yield return null;
                }
                finally
                {
                    // The finally runs both when the loop ends and when the enumerator is disposed
                    // while suspended at a yield, so Disposed is set either way.
                    Disposed = true;
                }
            }
        }

        private static AsyncTaskManager Tasks
        {
            get { return SwordFishGame.AsyncTasks; }
        }

        /// <summary>
        /// RemoveTaskList returns false for a missing list (asserted further down), so this cleanup
        /// does not fail when a test already removed its list.
        /// </summary>
        private void RemoveLists()
        {
            _fixture.Run(() =>
            {
                Tasks.RemoveTaskList(List);
                Tasks.RemoveTaskList(List2);
            });
        }

        [Fact]
        public void TasksStepEachFrameUntilPausedOrKilledByPattern()
        {
            Probe walk = new Probe();
            AsyncTaskResult called = null;
            AsyncTaskResult result = _fixture.Run(() =>
            {
                // Passing true gives a list that steps every frame on its own; the other tests
                // pass false for lists that step only on ExplicitUpdate.
                Tasks.NewTaskList(List, true);
                // The final false keeps AddTask from running a first step, so every step here
                // comes from frames; "enemy" is the state the result reports as AsyncState.
                return Tasks.AddTask(walk.Run(1000), "enemy.walk", List, r => called = (AsyncTaskResult)r, "enemy", false);
            });
            try
            {
                _fixture.Frames(3);
                int steps = walk.Steps;
                Assert.True(steps >= 3);

                // While the list is paused, two frames leave the step count unchanged; one frame
                // after unpausing raises it again.
                _fixture.Run(() => Tasks.PauseTaskList(List, true));
                _fixture.Frames(2);
                Assert.Equal(steps, walk.Steps);
                _fixture.Run(() => Tasks.PauseTaskList(List, false));
                _fixture.Frames(1);
                Assert.True(walk.Steps > steps);

                // No list is named, so the search covers all lists; "enemy.walk" starts with
                // "enemy.", so the kill succeeds and runs the callback at once with the same
                // result object AddTask returned.
                Assert.True(_fixture.Run(() => Tasks.KillFirstMatchingTask(StringPatternMatchers.StartsWith, "enemy.")));
                Assert.Same(result, called);
                Assert.True(result.IsCompleted);
                Assert.Equal("enemy", result.AsyncState);
                steps = walk.Steps;
                // Two more frames add no step, which shows that the killed task is out of the list
                // and its enumerator has been disposed.
                _fixture.Frames(2);
                Assert.Equal(steps, walk.Steps);
                Assert.True(walk.Disposed);
                Assert.False(_fixture.Run(() => Tasks.HasTasks(List)));
            }
            finally
            {
                RemoveLists();
            }
        }

        [Fact]
        public void ExplicitListsStepOnlyWhenUpdatedAndStartImmediatelyRunsTheFirstStep()
        {
            Probe later = new Probe(), now = new Probe(), once = new Probe();
            int callbacks = 0;
            _fixture.Run(() =>
            {
                Tasks.NewTaskList(List, false);
                Tasks.AddTask(later.Run(10), "later", List, false);
                // true runs one step inside AddTask, which is why now.Steps is 1 and later.Steps
                // is 0 before any update.
                Tasks.AddTask(now.Run(10), "now", List, true);
                AsyncTaskResult result = Tasks.AddTask(once.Run(1), "once", List, r => callbacks++, null, true);
                // A task that ends on its first step is done before AddTask returns.
                Assert.True(result.IsCompleted);
                Assert.Equal(1, callbacks);
                Assert.Equal(0, later.Steps);
                Assert.Equal(1, now.Steps);
            });
            try
            {
                // Frames do not step a list created with false, so later stays at 0.
                _fixture.Frames(2);
                _fixture.Run(() =>
                {
                    Assert.Equal(0, later.Steps);
                    // The finished "once" task is still listed but no longer active, until the
                    // next update drops it.
                    Assert.False(Tasks.HasMatchingActiveTask(StringPatternMatchers.Contains, "once", List));
                    Assert.True(Tasks.HasMatchingTask(StringPatternMatchers.Contains, "once", List));

                    // One explicit update steps each live task once and removes "once" without
                    // calling its callback again.
                    Tasks.ExplicitUpdate(List);
                    Assert.Equal(1, later.Steps);
                    Assert.Equal(2, now.Steps);
                    Assert.False(Tasks.HasMatchingTask(StringPatternMatchers.Contains, "once", List));
                    Assert.True(Tasks.HasActiveTasks(List));
                    Assert.Equal(1, callbacks);
                });
            }
            finally
            {
                RemoveLists();
            }
        }

        /// <summary>
        /// "enemy.b" has run a step in List, "enemy.a.walk" waits there to join it, and
        /// "hero.walk" is in List2; the manager kills across all lists.
        /// </summary>
        [Theory]
        [InlineData(false, "StartsWith", "enemy", "enemy.b")]
        [InlineData(true, "StartsWith", "enemy", "enemy.a.walk enemy.b")]
        [InlineData(true, "EndsWith", "walk", "enemy.a.walk hero.walk")]
        [InlineData(true, "Regex", "^h|b$", "enemy.b hero.walk")]
        [InlineData(false, "Contains", "nobody", "")]
        public void KillingByPatternStopsTheMatchingTasks(bool all, string matcherName, string pattern, string expected)
        {
            // The matcher is looked up by name, so each InlineData row can pick a static method of
            // StringPatternMatchers as a string.
            StringPatternMatcher matcher = (StringPatternMatcher)Delegate.CreateDelegate(typeof(StringPatternMatcher),
                typeof(StringPatternMatchers).GetMethod(matcherName));
            Dictionary<string, Probe> probes = new Dictionary<string, Probe>();
            List<string> killed = new List<string>();
            Action<string, string> add = (name, list) =>
            {
                probes[name] = new Probe();
                // The callback records the task's state, which is its name, so killed lists
                // exactly the tasks that were killed.
                Tasks.AddTask(probes[name].Run(100), name, list, r => killed.Add((string)r.AsyncState), name, false);
            };
            try
            {
                _fixture.Run(() =>
                {
                    Tasks.NewTaskList(List, false);
                    Tasks.NewTaskList(List2, false);
                    add("enemy.b", List);
                    add("hero.walk", List2);
                    Tasks.ExplicitUpdate(List);
                    Tasks.ExplicitUpdate(List2);
                    add("enemy.a.walk", List);

                    // No list is named, so both lists are searched. For example, in the first row
                    // KillFirst with StartsWith "enemy" takes only "enemy.b", and "^h|b$" matches
                    // "hero.walk" by its start and "enemy.b" by its end.
                    bool any = all ? Tasks.KillAllMatchingTasks(matcher, pattern) : Tasks.KillFirstMatchingTask(matcher, pattern);
                    // The kill reports true exactly when some task matched, which is every row
                    // with a non-empty expected list.
                    Assert.Equal(expected != "", any);
                    // These updates give each surviving task one more step, and they must not call
                    // back killed ones.
                    Tasks.ExplicitUpdate(List);
                    Tasks.ExplicitUpdate(List2);
                    Assert.Equal(expected, string.Join(" ", killed.OrderBy(n => n)));
                    foreach (string name in probes.Keys)
                        Assert.NotEqual(killed.Contains(name), Tasks.HasMatchingTask((a, b) => a == b, name));
                });
                foreach (KeyValuePair<string, Probe> probe in probes)
                {
                    bool wasKilled = killed.Contains(probe.Key);
                    // "enemy.a.walk" joined after the first updates and starts at 0 steps, the
                    // others at 1. In the first row, hero.walk ends at 2, enemy.a.walk at 1 and
                    // the killed enemy.b at 1.
                    int stepsBeforeKill = probe.Key == "enemy.a.walk" ? 0 : 1;
                    Assert.Equal(wasKilled ? stepsBeforeKill : stepsBeforeKill + 1, probe.Value.Steps);
                }
            }
            finally
            {
                RemoveLists();
            }
        }

        [Fact]
        public void KillFirstPassesOverKilledTasksEachCallbackRunsOnceAndUnnamedTasksDoNotBreakMatching()
        {
            Probe unnamed = new Probe(), first = new Probe(), second = new Probe();
            List<string> called = new List<string>();
            _fixture.Run(() =>
            {
                Tasks.NewTaskList(List, false);
                // The first task has a null name; matching has to skip it without a match or an
                // error.
                Tasks.AddTask(unnamed.Run(100), null, List, r => called.Add("unnamed"), null, false);
                Tasks.AddTask(first.Run(100), "enemy.1", List, r => called.Add("enemy.1"), null, false);
                Tasks.ExplicitUpdate(List);
                // "enemy.2" joins after the update, so at the kills below enemy.1 has 1 step and
                // enemy.2 has none.
                Tasks.AddTask(second.Run(100), "enemy.2", List, r => called.Add("enemy.2"), null, false);
            });
            try
            {
                _fixture.Run(() =>
                {
                    // The second call must pass over the already killed enemy.1 and take enemy.2;
                    // the third finds no live match and returns false.
                    Assert.True(Tasks.KillFirstMatchingTask(StringPatternMatchers.StartsWith, "enemy.", List));
                    Assert.True(Tasks.KillFirstMatchingTask(StringPatternMatchers.StartsWith, "enemy.", List));
                    Assert.False(Tasks.KillFirstMatchingTask(StringPatternMatchers.StartsWith, "enemy.", List));
                    // Killing the same tasks again must not run their callbacks a second time; the
                    // assertion below sees each name once, in kill order.
                    Tasks.KillAllMatchingTasks(StringPatternMatchers.Contains, "enemy", List);
                    Tasks.ExplicitUpdate(List);
                    Assert.Equal(new[] { "enemy.1", "enemy.2" }, called);
                    // Only the unnamed task is stepped by the second update, which takes it from 1
                    // to 2.
                    Assert.Equal(new[] { 2, 1, 0 }, new[] { unnamed.Steps, first.Steps, second.Steps });
                    // Regex "." matches any non-empty name, so false shows that the remaining
                    // null-named task is never matched.
                    Assert.False(Tasks.HasMatchingTask(StringPatternMatchers.Regex, ".", List));
                });
            }
            finally
            {
                RemoveLists();
            }
        }

        [Fact]
        public void KillingAllOfAPausedListLeavesItPausedAndRemovingAListDisposesItsTasks()
        {
            Probe first = new Probe(), second = new Probe();
            _fixture.Run(() =>
            {
                // NewTaskList returns true only when it creates the list; the same name again
                // gives false.
                Assert.True(Tasks.NewTaskList(List, true));
                Assert.False(Tasks.NewTaskList(List, false));
                Tasks.AddTask(first.Run(100), "first", List, true);
                Tasks.PauseTaskList(List, true);
                Tasks.KillAllTasks(List, true);
                Assert.True(first.Disposed);
                Assert.False(Tasks.HasTasks(List));

                // Starting immediately gives one step even though the list is paused. The two
                // frames below add none, which shows the list stayed paused after the kill.
                Tasks.AddTask(second.Run(100), "second", List, true);
            });
            _fixture.Frames(2);
            _fixture.Run(() =>
            {
                Assert.Equal(1, second.Steps);
                // Removing the list disposes the task still in it; a second removal finds nothing
                // and returns false.
                Assert.True(Tasks.RemoveTaskList(List));
                Assert.True(second.Disposed);
                Assert.False(Tasks.RemoveTaskList(List));
            });
        }

        [Fact]
        public void ACallbackMayAddTasksOrRemoveItsListWhileItsListUpdates()
        {
            Probe first = new Probe(), next = new Probe(), last = new Probe();
            _fixture.Run(() =>
            {
                Tasks.NewTaskList(List, false);
                // first ends on its first step, and its callback adds "next" to the same list
                // while that list is updating.
                Tasks.AddTask(first.Run(1), "first", List, r => Tasks.AddTask(next.Run(10), "next", List, false), null, false);
            });
            try
            {
                _fixture.Run(() =>
                {
                    Tasks.ExplicitUpdate(List);
                    // A task added during an update is not stepped in that update; the following
                    // update gives it its first step.
                    Assert.Equal(0, next.Steps);
                    Tasks.ExplicitUpdate(List);
                    Assert.Equal(1, next.Steps);

                    // The callback removes the list that is updating; next is disposed with it,
                    // and the list is gone afterwards.
                    Tasks.AddTask(last.Run(1), "last", List, r => Tasks.RemoveTaskList(List), null, false);
                    Tasks.ExplicitUpdate(List);
                    Assert.True(next.Disposed);
                    Assert.False(Tasks.RemoveTaskList(List));
                });
            }
            finally
            {
                RemoveLists();
            }
        }
    }
}
