/// <summary>
/// Empty static class with no members, state or behavior.
/// </summary>
internal static class Utilities
{
}
