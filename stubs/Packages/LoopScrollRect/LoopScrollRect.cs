// Stand-in for the LoopScrollRect package's scroll view: a UI behaviour that the game only enables and disables.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LoopScrollRect : UIBehaviour { }
}
