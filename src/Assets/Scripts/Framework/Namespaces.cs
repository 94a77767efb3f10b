// Namespaces that game files import but use nothing from; each needs one type to exist.
namespace UniFramework.Event { internal static class EventNamespace { } }
namespace UniFramework.Audio { internal static class AudioNamespace { } }
namespace UniFramework.Puzzle { internal static class PuzzleNamespace { } }
namespace UniFramework.Multilingual { internal static class MultilingualNamespace { } }
namespace SpriteStudioUtility { internal static class SpriteStudioUtilityNamespace { } }
