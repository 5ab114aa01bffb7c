/*
 * Callback contract whose success and error methods each receive the UnityEngine.WWW request.
 */
namespace BuffPanel {
    public interface Callback
    {
        void success(UnityEngine.WWW www);
        void error(UnityEngine.WWW www);
    }
}
