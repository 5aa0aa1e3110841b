using Microsoft.Xna.Framework;

namespace SwordFish.GUI {
    /// <summary>
    /// A <see cref="GUIComponent"/> that implements the IInputHandler interface is one that handles user input.
    /// </summary>
    public interface IInputHandler {
        /// <summary>
        /// Process the user input.
        /// </summary>
        /// <param name="input">The current <see cref="Input"/> by the user.</param>
        /// <returns>
        /// Whether the input is to be consumed. An input that is not consumed would flow through any other
        /// <see cref="GUIComponent"/> instances that implements the <see cref="IInputHandler"/> interface.
        /// Note that the input to be processed is dependent on processing priority of the <see cref="GUIComponent"/>
        /// This is done by sub- classes (e.g. <see cref="GUIMouseable"/> to receive mouse input first and then either
        /// consume or ignore it, or pass it through for other IInputHandlers to process)
        /// </returns>
        bool ProcessInput(Input input);
    }
}
