namespace Anaglyph.iVolf
{
    /// <summary>
    /// Lazy single instance of a plain class, created on first use.
    /// </summary>
    public class IVSingleton<T> where T : class, new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new T();
                }
                return _instance;
            }
        }
    }
}
