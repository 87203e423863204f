// Scene "Transition" (loaded additively by TransitionScreen.DoTransition): the transition screen.
using static Start.Build;

namespace Start
{
    static class TransitionScene
    {
        public static void Build()
        {
            Make<TransitionScreen>("TransitionScreen");
        }
    }
}
