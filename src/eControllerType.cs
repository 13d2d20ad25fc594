/// <summary>
/// Input controller kinds with fixed integer values; qty equals the number of kinds before it.
/// </summary>
public enum eControllerType : int
{
    Joystick = 0,
    Keyboard = 1,
    MogaWP8 = 2,
    MogaAndroid = 3,
    MogaIOS = 4,
    Xperia = 5,
    HID = 6,
    qty = 7
}
