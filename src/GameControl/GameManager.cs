/*
 * Drives the game through three stages: placing bodies, waiting while the stars fly apart, and
 * choosing what to do afterwards. The singleton Instance lets shop code call ExpandGrid and
 * RefreshPallet. Start wires up the explosion UI, the after-explosion events and the shop, then
 * switches to the main view. When the explosion UI fires, PrimalBox.Bang runs. Update then polls
 * until the total star speed drops below a threshold, after a half-second grace period, and shows
 * the after-explosion panel. Both the stardust choice and the archive choice end in Reset, which
 * rebuilds the grid and sends scattered items to the money display as paying particles.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Archive;
using BeforeBigBang;
using Shop;
using UI;
using UnityEngine;
using UnityEngine.Serialization;
using DigitalRuby.Tween;

using Random = UnityEngine.Random;
using SkyObjects;


namespace GameControl
{
    public class GameManager : MonoBehaviour
    {
        [SerializeField] private GameObject _mainCanvas;

        [SerializeField] private GameObject _archiveButton;
        [SerializeField] private ExplosionUI ExpUI;
        [SerializeField] private ShopUI ShopUI;
        [SerializeField] private AfterExplosionUI AfterExplosionUI;
        [SerializeField] private ArchiveUI ArchiveUI;
        [SerializeField] private ShopItemScriptable shopItems;
        [SerializeField] private PrimalBox primalBox;
        [SerializeField] private Transform captureBox;
        [SerializeField] private Transform archiveAnimationEndPos;
        
        
        /// <summary>
        /// Set in Awake. Any later GameManager destroys its own GameObject and leaves the first one
        /// in place.
        /// </summary>
        public static GameManager Instance { get; private set; } = null;
        private GameStage _gameStage;


        public void ArchiveViewMode()
        {
            _mainCanvas.SetActive(false);
            // Clears the StarsLayer and Default bits from the main camera's culling mask and sets
            // the UIStarsLayer bit; MainViewMode does the exact inverse.
            Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("StarsLayer"));
            Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("Default"));
            Camera.main.cullingMask |= (1 << LayerMask.NameToLayer("UIStarsLayer"));
        }

        public void MainViewMode()
        {
            _mainCanvas.SetActive(true);
            Camera.main.cullingMask |= (1 << LayerMask.NameToLayer("StarsLayer"));
            Camera.main.cullingMask |= (1 << LayerMask.NameToLayer("Default"));
            Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("UIStarsLayer"));
        }

        /// <summary>
        /// Live view of the simulator's stars, read every frame while exploding.
        /// </summary>
        public IReadOnlyList<Star> Stars => primalBox.ExplosionSimulator.Stars;

        public void ExpandGrid()
        {
            ExpUI.IncreaseGridRange();
        }

        public void RefreshPallet()
        {
            ExpUI.UpdatePallet(ShopUI.GetAvailableItems());
        }

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
            }
        }

        private void Init()
        {
            primalBox.InitGrid();
            ExpUI.Init(primalBox);
            ExpUI.OnExplosion.AddListener(OnExplosion);

            AfterExplosionUI.IntoStardustEvent += IntoStardust;
            AfterExplosionUI.ArchiveEvent += Archive;

            ShopUI.InitShopUI(shopItems.shopItems);
            // Must follow InitShopUI, because the pallet lists the purchased items from the shop
            // buttons created there.
            RefreshPallet();
        }

        private void Start()
        {
            Init();
            ExpUI.gameObject.SetActive(true);
            MainViewMode();
        }

        private void OnExplosion()
        {
            primalBox.Bang();
            _gameStage = GameStage.Exploding;
            ExpUI.gameObject.SetActive(false);
            ShopUI.gameObject.SetActive(false);
            _archiveButton.SetActive(false);

            // Suppresses the stop check for 0.5 s, so the stage cannot end before the stars have
            // picked up speed.
            _explosionBeginning = true;
            StartCoroutine(ExplosionBeginning(0.5f));
        }

        private IEnumerator ExplosionBeginning(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            _explosionBeginning = false;
        }

        private void Update()
        {
            if (_gameStage == GameStage.Exploding)
            {
                UpdateOnExplosion();
            }
        }

        /// <summary>
        /// OnExplosion sets this back to true each round, so every explosion gets its own grace
        /// period.
        /// </summary>
        private bool _explosionBeginning = true;
        /// <summary>
        /// Threshold on the summed speed of all stars, not on each star. For example, ten stars at
        /// 0.04 each sum to 0.4 and count as stopped. An empty star list sums to 0.
        /// </summary>
        private const float STOP_SPEED_SUM = 0.5f;

        private void UpdateOnExplosion()
        {
            if (StarsStopped() && !_explosionBeginning)
            {
                _gameStage = GameStage.AfterExplosion;
                AfterExplosionUI.gameObject.SetActive(true);
            }
        }

        private bool StarsStopped()
        {
            return Stars.Select(star => star.Rb.linearVelocity.magnitude).Sum() < STOP_SPEED_SUM;
        }

        private void Reset(bool isScatter)
        {
            // Collects the scattered items from the box before the grid is rebuilt.
            var scatteredItems = primalBox.Reset(isScatter);
            primalBox.InitGrid();

            _gameStage = GameStage.BeforeExplosion;
            ExpUI.gameObject.SetActive(true);
            ShopUI.gameObject.SetActive(true);
            _archiveButton.SetActive(true);
            AfterExplosionUI.gameObject.SetActive(false);

            var stardust = ShopUI.GetStardustTransform();
            foreach (var scattered in scatteredItems)
            {
                scattered.SetTarget(stardust);
                // Random payout per item: a normal draw with mean 50 and deviation 25, clamped to
                // 0..100 and truncated. A draw of 87.6 pays 87, and a draw of -12 pays 0.
                var gained = (int)Mathf.Clamp(RandomNormal(50, 25), 0, 100);
                // The money is credited only when the particle reaches the stardust transform.
                scattered.OnApproval(ShopUI.CurrentMoney, gained);
            }
        }

        private void IntoStardust()
        {
            Reset(true);
        }

        private void Archive(string name)
        {
            // The first copy goes into the archive list after its connectors are destroyed. The
            // second copy, animatedCapture, is used only for the flight animation and is destroyed
            // when its scale tween finishes.
            var copyCaptureBox = Instantiate(captureBox);

            foreach (var connector in copyCaptureBox.GetComponentsInChildren<ConnectToClosestStars>(true))
            {
                Destroy(connector);
            }

            var animatedCapture = Instantiate(copyCaptureBox);
            ArchiveUI.AddItem(name, copyCaptureBox);
            System.Action<ITween<Vector3>> updatePos =
                (t) => { animatedCapture.transform.position = t.CurrentValue; };
            
            System.Action<ITween<Vector3>> updateScale =
                (t) => { SetGlobalScale(animatedCapture, t.CurrentValue); };
            
            var groundPlane = new Plane(Vector3.up, Vector3.zero);
            // Projects the end marker to the screen, then casts back onto the y = 0 plane, so the
            // copy flies to the ground point under that spot on screen.
            var screenPosition = Camera.main.WorldToScreenPoint(archiveAnimationEndPos.position);
            var ray = Camera.main.ScreenPointToRay(screenPosition);

            if (groundPlane.Raycast(ray, out float distance))
            {
                var targetPoint = ray.GetPoint(distance);
                Debug.Log(targetPoint);

                var start = animatedCapture.position;
                var startScale = animatedCapture.lossyScale;
                var endScale = Vector3.one * 0.18f;

                // Each tween key includes the copy's instance ID, so repeated archives get
                // distinct keys. Both tweens run for 1 s with a quartic ease-in.
                animatedCapture.gameObject.Tween(
                    "MoveArchive: " + animatedCapture.GetInstanceID(),
                    start,
                    targetPoint,
                    1f,
                    TweenScaleFunctions.QuarticEaseIn,
                    updatePos
                );
                animatedCapture.gameObject.Tween(
                    "ScaleArchive: " + animatedCapture.GetInstanceID(),
                    startScale,
                    endScale,
                    1f,
                    TweenScaleFunctions.QuarticEaseIn,
                    updateScale,
                    (tween) => { Destroy(animatedCapture.gameObject); }
                );

                // Runs immediately, while the animation is still playing.
                Reset(false);
            }
            else
            {
                throw new System.Exception();
            }
        }

        /// <summary>
        /// Turns a wanted world scale into localScale by dividing by the parent's lossy scale on
        /// each axis. For example, a parent at (2,2,2) and a target of 0.18 give a localScale of
        /// 0.09.
        /// </summary>
        private void SetGlobalScale(Transform target, Vector3 globalScale)
        {
            var parent = target.parent;
            if (parent == null)
            {
                target.localScale = globalScale;
                return;
            }

            var parentGlobalScale = parent.lossyScale;
            target.localScale = new Vector3(
                globalScale.x / parentGlobalScale.x,
                globalScale.y / parentGlobalScale.y,
                globalScale.z / parentGlobalScale.z
            );
        }
        
        /// <summary>
        /// Box–Muller transform: two uniform samples give one standard normal z0, which is scaled
        /// by std and shifted by mean. For example, u1 = e^-0.5 and u2 = 0.25 give z0 = 1, so (50,
        /// 25) returns 75.
        /// </summary>
        public static float RandomNormal(int mean, int std)
        {
            float u1 = 1f - Random.value;
            float u2 = 1f - Random.value;
            float z0 = Mathf.Sqrt(-2.0f * Mathf.Log(u1)) * Mathf.Sin(2.0f * Mathf.PI * u2);

            return mean + std * z0;
        }
    }
}
