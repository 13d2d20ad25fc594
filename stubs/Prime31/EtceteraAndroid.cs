// Stands in for the Android device helpers of the Prime31 plugins: the review prompt and saving to
// the gallery are logged; an image file read back gives a blank texture.
using UnityEngine;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        public static void askForReviewNow(string aTitle, string aMessage, bool aStoreFlag)
        {
            Debug.Log("EtceteraAndroid: review prompt \"" + aTitle + "\"");
        }

        public static Texture2D textureFromFileAtPath(string aPath)
        {
            return new Texture2D(1, 1);
        }

        public static void saveImageToGallery(string aPath, string aTitle)
        {
            Debug.Log("EtceteraAndroid: no gallery for " + aPath);
        }
    }
}
