using UnityEngine;

// Проблема такая: есь анимация сделанная в cинематике, но неправильно цепляется вращение того ребенка к пареньку c плащем, если не использовать эт скрипт.
// запихать  на родителя ребенка на которого вешается неправильно вращение, а можно просто на ребенка
// в нашем случае ребункулус косяки-то делал
// тот кого нужно было закрепить называется вешалка, его запхиваем в палочку, и на палочку засаживаем этот скрипт

namespace MelteVan
{
    public class FixRotation : MonoBehaviour
    {
        /// <summary>
        /// World rotation captured once in Awake. Reapplying it each frame means parent animation
        /// can no longer turn this object.
        /// </summary>
        private Quaternion rotation;

        void Awake()
        {
            rotation = transform.rotation;
        }

        void LateUpdate()
        {
            // LateUpdate runs after animation is applied, so this overrides any rotation the
            // animator wrote this frame.
            transform.rotation = rotation;   
        }
    }
}
