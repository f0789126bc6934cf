/*
 * Keeps one splash window in static state. A caller assigns Splash, then ShowSplash and
 * CloseSplash act on it, and each does nothing while it is null.
 */
namespace LorraTec.Utilities
{
    using System;
    using System.Windows;

    public static class Splasher
    {

        static Window mSplash;

        public static Window Splash
        {
            get { return mSplash; }
            set { mSplash = value; }
        }

        public static void ShowSplash()
        {
            if (mSplash != null)
            {
                mSplash.Show();
            }
        }

        public static void CloseSplash()
        {
            if (mSplash != null)
            {
                mSplash.Close();
                // Dispose runs only for windows that implement IDisposable.
                if (mSplash is IDisposable)
                    (mSplash as IDisposable).Dispose();
            }
        }
    }
}
