/*
 * The game's own keyboard for text input. UIInputController keeps a field of this type but uses
 * the device's keyboard (TouchScreenKeyboard) instead, so it has no members.
 */
public class KeyboardController
{
}
