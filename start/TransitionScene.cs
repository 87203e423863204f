// Scene "Transition" (loaded additively by TransitionScreen.DoTransition): the transition screen
// and the overlay it fades.
using UnityEngine;
using static Start.Build;

namespace Start
{
    static class TransitionScene
    {
        public static void Build()
        {
            TransitionScreen screen = Make<TransitionScreen>("TransitionScreen");
            screen.With("overlay", Make<SpriteRenderer>("Overlay", screen.transform));
        }
    }
}
