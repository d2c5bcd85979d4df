using System.Collections;
using System.Collections.Generic;

namespace SelbeRix.Utils
{
    /// <summary>
    /// Runs routines as Unity's coroutines do: each step runs up to its next yield, and the game's
    /// frame loop calls Update once a frame, so "yield return null" waits one frame.
    /// </summary>
    public static class CoroutineStarter
    {
        private static readonly List<IEnumerator> routines = new List<IEnumerator>();

        public static void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                routines.Add(routine);
            }
        }

        public static void Update()
        {
            foreach (IEnumerator routine in routines.ToArray())
            {
                if (!routine.MoveNext())
                {
                    routines.Remove(routine);
                }
            }
        }
    }
}
