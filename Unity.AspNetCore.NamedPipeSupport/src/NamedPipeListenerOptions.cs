/*
 * Settings for how many pipe instances wait at once and their transfer mode.
 */
namespace Unity.AspNetCore.NamedPipeSupport;

public class NamedPipeListenerOptions
{
    public int ConcurrentListenerCount { get; set; } = 20;

    public bool UseNamedPipeMessageSemantic { get; set; } = false; // Use Message vs Byte
}
