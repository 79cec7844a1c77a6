/// <summary>
/// Reasons for which UIManager blocks UI interactions; each holder releases its own key.
/// </summary>
public enum UIInteractionDisableKey
{
	Transition,
	Shop,
	IslandComplete,
	Helper
}
