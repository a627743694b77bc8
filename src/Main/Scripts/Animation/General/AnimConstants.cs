using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Animator parameters (hashed names) and the values of the integer "State" parameters
    /// of the knight's, the dragon's and the traps' animator controllers.
    /// </summary>
    public static class AnimConstants
    {
        /// <summary>Parameters of the knight's animator.</summary>
        public static class Knight
        {
            public static readonly int State = Animator.StringToHash("State");
            public static readonly int AttackSpeed = Animator.StringToHash("AttackSpeed");
            public static readonly int Interact = Animator.StringToHash("Interact");
        }

        /// <summary>Values of the knight's State parameter.</summary>
        public static class KnightStates
        {
            public const int Idle = 0;
            public const int Run = 1;
            public const int Jump = 2;
            public const int Fall = 3;
            public const int Attack = 4;
            public const int Stun = 5;
            public const int Die = 6;
            public const int Interact = 7;
            public const int Search = 8;
        }

        /// <summary>Parameters of the dragon's animator.</summary>
        public static class Dragon
        {
            public static readonly int State = Animator.StringToHash("State");
            public static readonly int Attack = Animator.StringToHash("Attack");
            public static readonly int Grow = Animator.StringToHash("Grow");
        }

        /// <summary>Values of the dragon's State parameter.</summary>
        public static class DragonStates
        {
            public const int Idle = 0;
            public const int Run = 1;
            public const int Fly = 2;
        }

        /// <summary>Triggers of the traps' and interactables' animators.</summary>
        public static class Game
        {
            public static readonly int Reset = Animator.StringToHash("Reset");
            public static readonly int Activate = Animator.StringToHash("Activate");
            public static readonly int Destroy = Animator.StringToHash("Destroy");
        }
    }
}
