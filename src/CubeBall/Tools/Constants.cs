/*
 * Shared constants for a six-faced arena: a Face enum, display names and scene object names listed
 * in the same order as the enum, arena-size codes, and negative codes for what occupies a face
 * (empty or an AI level).
 */
namespace CubeBall.Tools
{
    public static class Constants
    {
        public enum Face
        {
            Right,
            Left,
            Top,
            Bottom,
            Front,
            Back
        }

        public  static string[] FacesNames =
        {
            "Right",
            "Left",
            "Top",
            "Bottom",
            "Front",
            "Back",
        };

        /// <summary>
        /// Builds a fresh array on each read, one FACE_EMPTY per face, so callers can fill their
        /// copy without altering a shared one.
        /// </summary>
        public static int[] EMPTY_PLAYER_PER_FACE
        {
            get
            {
                return new[]
                {
                    FACE_EMPTY,
                    FACE_EMPTY,
                    FACE_EMPTY,
                    FACE_EMPTY,
                    FACE_EMPTY,
                    FACE_EMPTY,
                };
            }
        }

        public const int NB_FACES = 6;
        public const int NO_FACE = -1;

        public static string[] FacesObjectsNames =
        {
            "RightFace",
            "LeftFace",
            "TopFace",
            "BottomFace",
            "FrontFace",
            "BackFace",
        };

        public const int ARENA_TYPE_SMALL = 0;
        public const int ARENA_TYPE_BIG = 1;

        public const int FACE_EMPTY = -1;
        public const int FACE_AI_EASY = -2;
        public const int FACE_AI_MEDIUM = -3;
        public const int FACE_AI_HARD = -4;
    }

}
