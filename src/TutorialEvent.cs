/*
 * A task of the tutorial drive. GameController keeps the drive's list of them
 * (GetTutotialTaskList); the tasks' own data is absent, so the list stays empty.
 */
public class TutorialEvent
{
}
