using System;
using System.Collections.Generic;
using RenveBex.Torque.Core;
using RenveBex.Torque.MathUtil;
using Microsoft.Xna.Framework;
using RenveBex.Torque.T2D;
using RenveBex.Torque.GUI;
using RenveBex.Torque.Util;
using Microsoft.Xna.Framework.Content;
using RenveBex.Torque.Sim;
using SwordFish.GameState;
using RenveBex.Torque.XNA;
using RenveBex.Torque.SceneGraph;
using XNA = Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SwordFish.GameUtil
{
    public class Util
    {
        /// <summary>
        /// Converter from a string to an enumerated type
        /// </summary>
        public static T StringToEnum<T>(string enumString)
        {
            // Case-sensitive. Throws on unknown names.
            return (T)System.Enum.Parse(typeof(T), enumString, false);
        }

        /// <summary>
        /// Converts a point to a clockwise angle between [0,360]
        /// with 0 degrees facing north
        /// </summary>
        public static float PointToAngle(float x, float y) 
        {
            float retVal = 0f;

            // If X is 0, hard-code the y special cases
            if (x == 0f) {
                if (y < 0f) {
                    // Straight down is 180
                    retVal = 180f;
                } else if (y > 0f) {
                    // Straight up is 0
                    retVal = 0f;
                } else {
                    // X and Y both at the center is zero
                    retVal = 0f;
                }
            } else  if (y == 0f) {
                if (x < 0f) {
                    // Straight left is 270f
                    retVal = 270f;
                } else {
                     // Straight right is 90f
                    // X and Y will never be zero at the same time, from above
                    retVal = 90f;
                }
            } else {
                // Atan of x/y gives values in (-90, 90). The shifts below map this into [0, 360).
                retVal = MathHelper.ToDegrees((float)Math.Atan(x / y));

                // Shift the result into the right quadrant
                if (y < 0f) {
                    retVal = retVal + 180f;
                }
                else if (x < 0f) {
                    retVal = retVal + 360f;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Converts an angle value to a unit vector based on the angle and the north vector as 0 degrees
        /// </summary>
        /// <param name="angle">Angle to convert</param>
        /// <returns>Unit vector pointing in accordance with angle</returns>
        public static Vector2 AngleToVector(float angle)
        {
            angle = MathHelper.ToRadians(angle);
            // Inverse of PointToAngle's frame but with y negated, so 0 degrees gives (0, -1),
            // which is up in screen coordinates.
            return new Vector2((float)Math.Sin(angle), -(float)Math.Cos(angle));
        }

        /// <summary>
        /// Computes the smallest differenece between two angles, with the return value sign indicating clockwise or counterclockwise
        /// </summary>
        public static float SmallestDiffBetweenAngles(float angle1, float angle2) {
            if(angle1 > angle2)
            {
               float lesserPath = angle1 - angle2;
               float greaterPath = 360.0f - angle1 + angle2;
               if(lesserPath < greaterPath) return -lesserPath;
               return greaterPath;
            }
            else
            {
                float lesserPath = angle2 - angle1;
                float greaterPath = 360.0f - angle2 + angle1;
                if(lesserPath < greaterPath) return lesserPath;
                return -greaterPath;
            }
        }

        /// <summary>
        /// returns all T2DSceneObjects that are renderable by sceneview
        /// </summary>
        public static void GetVisibleObjectsInSceneview(GUISceneview view, List<T2DSceneObject> objs, bool recursive)
        {
            GetVisibleObjectsInFolder(view.Camera.SceneGraph.Folder, objs, true);
            if(recursive)
            {
                int numObjects = view.GetNumObjects();
                for(int i = 0; i < numObjects; i++)
                {
                    TorqueObject child = view.GetObject(i);
                    if(child is GUISceneview)
                    {
                        GetVisibleObjectsInSceneview(child as GUISceneview, objs, recursive);
                    }
                }
            }
        }

        public static void GetVisibleObjectsInFolder(TorqueFolder folder, List<T2DSceneObject> objs, bool recursive) {
            IEnumerable<T2DSceneObject> itr = folder.Itr<T2DSceneObject>(recursive);
            // Reserves capacity for every object in the folder, visible or not.
            objs.Capacity = objs.Count + folder.GetNumObjects();
            foreach(T2DSceneObject sceneObject in itr) {
                if(sceneObject.Visible) {
                    objs.Add(sceneObject);
                }
            }
        }

        /// <summary>
        /// Interpolates between two values by the square of amount (slow start, fast finish)
        /// </summary>
        public static float Sqerp(float value1, float value2, float amount) {
            // e.g. amount 0.5 gives 25% of the way.
            float amt = amount * amount;
            return value1 + amt * (value2 - value1);//the same as x^2 * (v2 - v1);
        }

        /// <summary>
        /// Interpolates between two values by 1 - (1 - amount)^2 (fast start, slow finish)
        /// </summary>
        public static float SqerpInverse(float value1, float value2, float amount) {
            // e.g. amount 0.5 gives 75% of the way.
            amount = 1 - amount;
            float amt = amount * amount;
            amt = 1 - amt;
            return value1 + amt * (value2 - value1);//the same as (1 - (1-x)^2) * (v2 - v1);
        }

        /// <summary>
        /// Converts from "Link" point space to object space
        /// </summary>
        public static Vector2 LinkPointToObjectSpace(Vector2 linkPos, T2DSceneObject obj) {
            // Link points run from -1 to 1 across the object, so (1, 1) maps to the half-size
            // corner, mirrored when the object is flipped.
            Vector2 diff = .5f * obj.Size;
            if(obj.FlipX) {
                diff.X = diff.X * -1;
            }
            if(obj.FlipY) {
                diff.Y = diff.Y * -1;
            }
            return diff * linkPos;
        }
    }
}
