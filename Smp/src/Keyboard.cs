using System;

namespace Smp
{
    public class Keyboard : SmpComponent
    {
        /// <summary>
        /// The numeric values follow declaration order from F1 = 0; only the names returned by
        /// GetKeyName reach the device. Clear (dismiss a message) and REMOTE_COMMAND_SCREENSHOT are
        /// the BACK and PRINTSCREEN keys.
        /// </summary>
        public enum Key { F1 = 0, F2, F3, F4, LEFT, RIGHT, UP, DOWN, OK, HOME, BACK, PRINTSCREEN, ON_OFF,
                          Clear = BACK, REMOTE_COMMAND_SCREENSHOT = PRINTSCREEN };

        #region Construction
        internal Keyboard(Communications comms)
            : base(comms)
        {
        }
        #endregion Construction
        
        #region Methods

        public void SendKey(Key key, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            // No internal completion handler; only the caller's delegate runs.
            RunOperationNonBlocking(new Smp2Commands.CommandKey(GetKeyName(key)), null, on_complete_user_delegate);
        }

        protected string GetKeyName(Key key)
        {
            switch (key)
            {
                case Key.DOWN: return "DOWN";
                case Key.UP: return "UP";
                case Key.LEFT: return "LEFT";
                case Key.RIGHT: return "RIGHT";
                case Key.OK: return "OK";
                case Key.F1: return "F1";
                case Key.F2: return "F2";
                case Key.F3: return "F3";
                case Key.F4: return "F4";
                case Key.HOME: return "HOME";
                case Key.BACK: return "BACK";
                case Key.PRINTSCREEN: return "PRINTSCREEN";
                case Key.ON_OFF: return "ON_OFF";
                // Values outside the enum are sent as "INVALID_KEY" instead of throwing.
                default: return "INVALID_KEY";
            }
        }
        #endregion Methods
    }// ..class Keyboard
}//..namespace Smp
