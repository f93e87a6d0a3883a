/*
 * Links the panel before the big bang to the rest of the game. Init gives the primal box to the
 * body placer, readies placer and pallet, and makes the explode button raise OnExplosion. The
 * other methods pass grid growth and a new body list on to placer and pallet.
 */
using System.Collections.Generic;
using BeforeBigBang;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// The panel before the big bang: the grid of cells, the pallet and the explode button.
    /// </summary>
    public class ExplosionUI : MonoBehaviour
    {
        [SerializeField] private BodyPlacer bodyPlacer;
        [SerializeField] private Pallet pallet;
        [SerializeField] private Button explodeButton;

        public UnityEvent OnExplosion = new UnityEvent();

        public void Init(PrimalBox primalBox)
        {
            bodyPlacer.SetBox(primalBox);
            bodyPlacer.Init();
            pallet.Init();
            // Each call adds one more listener, so after two calls one click raises OnExplosion
            // twice.
            explodeButton.onClick.AddListener(OnExplosion.Invoke);
        }

        public void IncreaseGridRange()
        {
            bodyPlacer.IncreaseRange();
        }

        public void UpdatePallet(List<GameObject> bodies)
        {
            pallet.RefreshPallet(bodies);
        }
    }
}
