// Scene "Reset" (GameControlAccess.ResetGame): ResetGame clears every root object and loads
// "Loading" again.
using static Start.Build;

namespace Start
{
    static class ResetScene
    {
        public static void Build()
        {
            Make<ResetGame>("ResetGame");
        }
    }
}
