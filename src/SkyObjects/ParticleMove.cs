/*
 * Flies an object toward a target transform with steadily growing speed, scales it down as it
 * closes in, and credits money when it arrives. Nothing moves until SetTarget is called.
 * OnApproval must also be set before arrival, because it supplies the account and the amount to
 * pay.
 */
using Shop;
using UnityEngine;

namespace SkyObjects
{
    public class ParticleMove : MonoBehaviour
    {
        private Vector3 velocity;
        private Vector3 acceleration;
        private Transform target;
        private Vector3 scale;

        /// <summary>
        /// Distance at SetTarget time, used to scale the object by the fraction of the distance
        /// still remaining.
        /// </summary>
        private float initalDistance;

        private CurrentMoney currentMoney;
        private int amount;

        public void SetTarget(Transform targetTransform)
        {
            target = targetTransform;
            scale = transform.localScale;
            initalDistance = Vector3.Distance(transform.position, target.position);
        }

        public void OnApproval(CurrentMoney currentMoney, int amount)
        {
            this.currentMoney = currentMoney;
            this.amount = amount;
        }

        private void Update()
        {
            if (target == null)
            {
                return;
            }

            var direction = target.position - transform.position;

            // Adds 0.025 per second of acceleration toward the target; velocity is added to the
            // position each frame as it stands.
            acceleration = 0.025f * Time.deltaTime * direction.normalized;
            velocity += acceleration;

            transform.position += velocity;
            var curDistance = Vector3.Distance(transform.position, target.position);
            // Twice the starting scale times the remaining fraction: about 2x at the start, 1x
            // halfway, shrinking toward 0 on arrival.
            transform.localScale = 2 * scale * curDistance / initalDistance;

            // Destroy takes effect at the end of the frame, so AddMoney after it still runs.
            if (curDistance < 0.1f)
            {
                Destroy(gameObject);
                currentMoney.AddMoney(amount);
            }
        }
    }
}
