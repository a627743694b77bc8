using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    [Serializable]
    public class ActiveTimers
    {
        public List<Timer> timers;

        public ActiveTimers()
        {
            timers = new List<Timer>();
        }
    }
    
    /// <summary>
    /// startTime is local DateTime ticks (100 ns units); duration is in seconds.
    /// </summary>
    [Serializable]
    public class Timer
    {
        public bool active;
        public string name;
        public long startTime;
        public float duration;
    }
    
    public class TimerManager : Singleton<TimerManager>
    {
        public event Action<string, int> OnTimerCompleted;
        
        private ActiveTimers activeTimers;
        private bool needCleanUp;
        
        private void Awake()
        {
            LoadTimersFromPlayerPrefs();
        }

        /// <summary>
        /// Starting a name deactivates earlier timers of that name, so at most one active timer per
        /// name; the list is saved every start.
        /// </summary>
        public static void StartTimer(string timerName, float timerDuration)
        {
            Instance.DeactivateTimersByName(timerName);
            
            var timer = new Timer
            {
                name = timerName,
                startTime = DateTime.Now.Ticks,
                duration = timerDuration,
                active = true,
            };
            
            Instance.activeTimers.timers.Add(timer);
            Instance.SaveTimersToPlayerPrefs();
        }

        public static void StopTimer(string timerName)
        {
            Instance.DeactivateTimersByName(timerName);
            Instance.SaveTimersToPlayerPrefs();
        }

        private void LoadTimersFromPlayerPrefs()
        {
            var serializedString = PlayerPrefsHelper.GetString(GamePrefs.Timers); 
            // A null result falls back to an empty list.
            activeTimers = JsonUtility.FromJson<ActiveTimers>(serializedString);

            if (activeTimers == null)
            {
                activeTimers = new ActiveTimers();
            }
        }

        private void SaveTimersToPlayerPrefs()
        {
            var serializedString = JsonUtility.ToJson(activeTimers);
            PlayerPrefsHelper.Save(GamePrefs.Timers, serializedString);
        }
        
        private void DeactivateTimersByName(string timerName)
        {
            var timersForDeactivate = activeTimers.timers.Where((t) => t.name == timerName);

            foreach (var timer in timersForDeactivate)
            {
                timer.active = false;
            }
            
            // Deactivated timers are removed on the next FixedUpdate, after that tick's completion
            // checks.
            needCleanUp = true;
        }
        
        private void DeleteInactiveTimers()
        {
            needCleanUp = false;
            var timersForDelete = activeTimers.timers.Where(t => !t.active).ToList();
            if (timersForDelete.Count <= 0)
            {
                return;
            }

            foreach (var timer in timersForDelete)
            {
                activeTimers.timers.Remove(timer);
            }

            SaveTimersToPlayerPrefs();
        }
        
        private void FixedUpdate()
        {
            if (activeTimers == null || activeTimers.timers.Count == 0)
            {
                return;
            }

            // Iterates a copy so cleanup or handlers may change the list.
            foreach (var timer in activeTimers.timers.ToList())
            {
                var timeSpan = DateTime.Now - new DateTime(timer.startTime);
                // Whole periods elapsed: 125 s with a duration of 60 gives 2. The event repeats
                // every tick while turns > 0 until the timer is stopped or restarted.
                var turns = Mathf.FloorToInt((float) timeSpan.TotalSeconds / timer.duration);
                
                // Deactivated timers never fire, even before cleanup removes them.
                if (timer.active && turns > 0)
                {
                    OnTimerCompleted.Invoke(timer.name, turns);
                }
            }

            if (needCleanUp)
            {
                DeleteInactiveTimers();
            }
        }
    }
}
