/// <summary>
/// Page scroll states, including deciding on a drag and rubber-banding either way.
/// </summary>
public enum ePageState
{
    ePageIdle,
    ePageWait,
    ePageOnDecideDrag,
    ePageRubberUp,
    ePageRubberDown,
    eStoppedScroll
}
