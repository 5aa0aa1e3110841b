// Stand-in for the engine's simulation (RenveBex.Torque.Sim): tick callbacks run once per game
// update with the elapsed seconds, only as far as SwordFish calls them.
using System.Collections.Generic;
using RenveBex.Torque.Core;

namespace RenveBex.Torque.Sim
{
    public class Move
    {
    }

    public interface ITickObject
    {
        void ProcessTick(Move move, float dt);
        void InterpolateTick(float k);
    }

    public class ProcessList
    {
        private readonly List<KeyValuePair<TorqueObject, ITickObject>> _callbacks = new List<KeyValuePair<TorqueObject, ITickObject>>();
        private readonly HashSet<TorqueObject> _disabled = new HashSet<TorqueObject>();

        public static ProcessList Instance { get; internal set; }

        public void AddTickCallback(TorqueObject owner, ITickObject obj)
        {
            _callbacks.Add(new KeyValuePair<TorqueObject, ITickObject>(owner, obj));
        }

        /// <summary>
        /// A disabled object's tick callbacks are skipped until it is enabled again.
        /// </summary>
        public void SetEnabled(TorqueObject obj, bool enabled)
        {
            if (enabled)
                _disabled.Remove(obj);
            else
                _disabled.Add(obj);
        }

        internal void Remove(TorqueObject owner)
        {
            _callbacks.RemoveAll(pair => pair.Key == owner);
            _disabled.Remove(owner);
        }

        internal void Tick(float dt)
        {
            foreach (KeyValuePair<TorqueObject, ITickObject> pair in _callbacks.ToArray())
            {
                if (!_disabled.Contains(pair.Key))
                    pair.Value.ProcessTick(null, dt);
            }
        }
    }
}
