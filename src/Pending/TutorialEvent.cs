/*
 * Temporary: stands for the tutorial's task type, which joins the build with the tutorial drive
 * (issue 16). GameController keeps a list of them; outside the tutorial it stays empty. Delete this
 * file when the tutorial's own TutorialEvent compiles.
 */
public class TutorialEvent
{
}
