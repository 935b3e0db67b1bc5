/// <summary>
/// The refinery's element generation: none, running until refineEnd, or done and waiting.
/// </summary>
public enum ElementGenerationState
{
	NonGeneration,
	Generating,
	Generated,
}
