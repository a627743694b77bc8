/*
 * Makes every child Light flicker around the intensity it had at Awake. Each light tweens to its
 * base intensity plus or minus lightIntensitySpread with a random duration. When a tween completes
 * it recurses to pick the opposite side, so the lights swing back and forth until the component is
 * disabled.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace MelteVan
{
    public class TavernLight : MonoBehaviour
    {
        [SerializeField] float lightIntensitySpread = 2f;
        
        readonly float durationMin = 0.2f;
        readonly float durationMax = 1.5f;

        Light[] lights;
        /// <summary>
        /// Base intensities captured at Awake, used as the midpoint of each swing.
        /// </summary>
        Dictionary<Light, float> lightsDict;

        void Awake()
        {
            lights = GetComponentsInChildren<Light>();
            lightsDict = new Dictionary<Light, float>();
            foreach (var lt in lights)
            {
                lightsDict.Add(lt, lt.intensity);
            }
        }

        void Start()
        {
            foreach (var lt in lights)
            {
                ChangeLightIntensity(lt);
            }
        }

        void ChangeLightIntensity(Light light)
        {
            if (!enabled)
            {
                return;
            }
            // A light above its base heads below it, otherwise above it. For example base 3 and
            // spread 2 go 3 → 5 → 1 → 5.
            float targetIntensity = light.intensity > lightsDict[light]
                ? lightsDict[light] - lightIntensitySpread
                : lightsDict[light] + lightIntensitySpread;
            // Each swing takes a random 0.2 to 1.5 seconds.
            float duration = Random.Range(durationMin, durationMax);
            light.DOIntensity(targetIntensity, duration).OnComplete(() => ChangeLightIntensity(light));
        }
    }
}
