using ScriptEngine;

/// <summary>
/// This app's story resources; the engine's behaviour as it is.
/// </summary>
public class PersonalStoryResource : StoryResource
{
}
