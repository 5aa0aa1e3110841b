/*
 * Lazily created single instance that holds a list of IPreDraw objects and passes each PreDraw
 * call on to all of them in registration order.
 */
using RenveBex.Torque.Core;
using RenveBex.Torque.SceneGraph;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace SwordFish
{
    public class PreDrawManager
    {
        private static PreDrawManager _instance;

        public static PreDrawManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new PreDrawManager();
                return _instance;
            }
        }

        private List<IPreDraw> _preDrawers;

        protected PreDrawManager()
        {
            _preDrawers = new List<IPreDraw>();
        }

        public void Register(IPreDraw predrawer)
        {
            // Duplicates are kept, so an object registered twice is called twice per PreDraw.
            _preDrawers.Add(predrawer);
        }

        public void UnRegister(IPreDraw predrawer)
        {
            _preDrawers.Remove(predrawer);
        }

        /// <summary>
        /// Iterates with foreach, so registering or unregistering during a PreDraw call throws
        /// InvalidOperationException.
        /// </summary>
        public void PreDraw(float dt)
        {
            foreach (IPreDraw p in _preDrawers)
            {
                p.PreDraw(dt);
            }
        }
    }
}
