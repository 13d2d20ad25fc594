// Stands in for the error object that the Prime31 plugins hand to their failure callbacks.
namespace Prime31
{
    public class P31Error
    {
    }
}
