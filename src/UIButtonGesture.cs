/*
 * The studio's gesture button (an add-on to the UI toolkit's buttons): a button that steps
 * through its items. Only what the extra screen needs so far: the type that its pad navigation
 * looks for (a gesture button gets "NextItem" and "SetHover" instead of the screen's callback).
 */
public class UIButtonGesture : UIButton
{
}
