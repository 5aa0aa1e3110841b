/*
 * Static helpers that place a GUISceneview in the GUICanvas folder and order it relative to
 * another view or to the front or back of the canvas; Remove takes a view out by moving it to the
 * root folder.
 */
using RenveBex.Torque.GUI;
using RenveBex.Torque.Core;

namespace SwordFish.GameUtil
{
	public class SceneViewLayering
	{
		public static void InsertInfrontOf(GUISceneview viewToInsert,
			GUISceneview viewToInsertInfrontOf)
		{
			// add the view to the GUICanvas folder
			viewToInsert.Folder = GUICanvas.Instance as TorqueFolder;
			// With no target, for example when the canvas is empty in the Front and Back
			// overloads, the view stays wherever joining the folder put it.
			if (viewToInsertInfrontOf != null) {
				// since the GuICanvas is a folder, it has a ReOrder method
				(GUICanvas.Instance as TorqueFolder).ReOrder(viewToInsertInfrontOf as TorqueObject,
					viewToInsert as TorqueObject);
			}
		}


		/// <summary>
		/// Passes the two views to ReOrder in the opposite order from InsertInfrontOf, which is
		/// what makes this behind rather than in front.
		/// </summary>
		public static void InsertBehind(GUISceneview viewToInsert,
			GUISceneview viewToInsertBehind)
		{
			// add the view to the GUICanvas folder
			viewToInsert.Folder = GUICanvas.Instance as TorqueFolder;
			// since the GuICanvas is a folder, it has a ReOrder method
			(GUICanvas.Instance as TorqueFolder).ReOrder((viewToInsert as TorqueObject),
				(viewToInsertBehind as TorqueObject));
		}

		public static void InsertInfrontOf(GUISceneview viewToInsert,
			EnumAbsolutePosition positionToInsertInfrontOf)
		{
			InsertInfrontOf(viewToInsert, GetViewAt(positionToInsertInfrontOf));
		}


		public static void InsertBehind(GUISceneview viewToInsert,
			EnumAbsolutePosition positionToInsertBehind)
		{
			InsertBehind(viewToInsert, GetViewAt(positionToInsertBehind));
		}


		public static void Remove(GUISceneview view)
		{
			view.Folder = TorqueObjectDatabase.Instance.RootFolder;
		}

		public enum EnumAbsolutePosition
		{
			Front,
			Back
		}
		/// <summary>
		/// Treats the last object in the canvas folder as the front and index 0 as the back;
		/// returns null for an empty folder or when that object is not a GUISceneview.
		/// </summary>
		protected  static GUISceneview GetViewAt(EnumAbsolutePosition position)
		{
			if ((GUICanvas.Instance as TorqueFolder).GetNumObjects() == 0) {
				return null;
			}
			
			switch (position) {
				case EnumAbsolutePosition.Front:
					return (GUICanvas.Instance as TorqueFolder)
						.GetObject((GUICanvas.Instance as TorqueFolder).GetNumObjects()-1)
						as GUISceneview;
				case EnumAbsolutePosition.Back:
					return (GUICanvas.Instance as TorqueFolder).GetObject(0)
						as GUISceneview;
				default:
					return null;

			}
		}

	}
}
