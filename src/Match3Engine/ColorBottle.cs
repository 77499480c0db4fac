/*
 * A persistent bottle block that fills with liquid of one target color at a time, running through
 * a list of colors. The fill state lives in a LiquidBottle component whose values the properties
 * forward, and ColorBottle reacts to its events. Initialize() sets up the slot, then
 * Initialize(data) loads the color list and capacity and subscribes the handlers. A full bottle
 * reports collect item 29 and is drained; an emptied bottle moves to the next color, and after the
 * last one DestroyRoutine removes it and gives the slot gravity again.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
    public class ColorBottle : Block, ILiquidBottle
    {
        /// <summary>
        /// -1 until Initialize(data) picks the first color; ItSameColor never matches -1.
        /// </summary>
        public int TargetColor { get; private set; }
        public float ReservedCapacity { get { return bottleImpl.ReservedCapacity; } }
        public float FillingProgress { get { return bottleImpl.FillingProgress; } }
        public float FillingProgressLimit { get { return bottleImpl.FillingProgressLimit; } }
        public float Capacity
        {
            get { return bottleImpl.Capacity; }
            set { bottleImpl.Capacity = value; }
        }
        public bool Filled { get { return bottleImpl.Filled; } }
        public bool Emptied { get { return bottleImpl.Emptied; } }
        public bool FullReserve { get { return bottleImpl.FullReserve; } }
        public bool EmptyReserve { get { return bottleImpl.EmptyReserve; } }

#pragma warning disable 0649
        [SerializeField] LiquidBottle bottleImpl;
        [SerializeField] public SpriteRenderer luquidRenderer;
        [SerializeField] public SpriteRenderer luquidTopRenderer;
        [SerializeField] public SpriteRenderer targetChipRenderer;
        /// <summary>
        /// Maps fill fraction (0..1) to the scale of the liquid top sprite.
        /// </summary>
        [SerializeField] public AnimationCurve luquidScaleCurve;
        /// <summary>
        /// These three arrays are indexed by color id, not by position in the color list.
        /// </summary>
        [SerializeField] Sprite[] targetEnumeration;
        [SerializeField] Sprite[] liquidEnumeration;
        [SerializeField] Sprite[] liquidTopEnumeration;
#pragma warning restore 0649

        readonly string _filledParamName = "_Filled";
        /// <summary>
        /// Color ids from level data and the current position in that list.
        /// </summary>
        int[] _colorEnumeration;
        int _targetColorIndex;

        // U N I T Y   M E T H O D S

        void Awake()
        {
            _animation = GetComponent<Animation>();
            bottleImpl = bottleImpl ?? GetComponent<LiquidBottle>();

            _targetColorIndex = -1; // init
            TargetColor = -1; // stub

            FieldAssistant.main.CacheItem(this);
        }

        void OnDestroy()
        {
            FieldAssistant.main.RemoveCachedItem(this);
        }

        public override void Initialize()
        {
            // Only sets up the slot; nothing fills until Initialize(data) runs.
            persistant = true; // non-destroyable via gravity

            slot.gravity = false; // super magic!
            _birth = SessionAssistant.EventCount;
        }


        /// <summary>
        /// colorEnumeration must hold at least one color, as index 0 is read at once;
        /// GetColorCounts and OnEmptied also rely on it being set.
        /// </summary>
        public void Initialize(Match3Level.ColorBottleData data)
        {
            _colorEnumeration = data.colorEnumeration;
            Capacity = data.capacity;
            _targetColorIndex = 0;

            bottleImpl.ProccesSpeed = Constants.COLOR_BOTTLE_FILLING_SPEED; // init
            SetLiquidSkin(_targetColorIndex); // update target color, update sprites
            SetFilled(0f); // sprite fill, init value is 0

            bottleImpl.OnFilled += OnFilled;
            bottleImpl.OnProccesing += OnProccesing;
            bottleImpl.OnEmptied += OnEmptied;
        }

        public void ReserveCapacity(float amount)
        {
            bottleImpl.ReserveCapacity(amount);
        }

        public void FillIn(float amount)
        {
            bottleImpl.FillIn(amount);
        }


        public bool ItSameColor(int checkColor)
        {
            return TargetColor != -1 && TargetColor == checkColor;
        }


        public override bool ProcessMatchIn()
        {
            return true; // destroyed
        }


        /// <summary>
        /// Explosions and nearby matches report success but leave the bottle untouched.
        /// </summary>
        public override bool ProcessExplodeIn()
        {
            return true;
        }


        public override bool ProcessMatchNear(int nearId)
        {
            return true;
        }

        public int GetColorCounts()
        {
            return _colorEnumeration.Length;
        }

        // E V E N T   M E T H O D S

        void OnFilled(LiquidBottle bottle)
        {
            bottle.ProccesSpeed = Constants.COLOR_BOTTLE_UNFILLING_SPEED; // make fill fast
            // Schedules FillIn(-Capacity) after 0.2 s to pour the bottle out at the faster speed.
            InvokeHelper.Invoke(FillIn, -Capacity, 0.2f); // empty bottle

            SessionAssistant.logic.Collect(new CollectItemData()
            {
                id = 29,
                item = transform,
                bornPos = transform.position,
                objGenerator = () => MonoSingleton<PoolManager>.Instance.FlyEnergy_Pool.GetObject().Spawn(null, Vector3.down * 50f).gameObject
            });
        }

        void OnProccesing(LiquidBottle bottle)
        {
            // Normalized fill, e.g. progress 3 of capacity 6 gives 0.5.
            SetFilled(bottle.FillingProgress / bottle.Capacity);
        }

        void OnEmptied(LiquidBottle bottle)
        {
            // Advances to the next color; e.g. with three colors the third emptying makes the
            // index 3 and starts DestroyRoutine.
            _targetColorIndex++;

            if (_targetColorIndex < _colorEnumeration.Length)
            {
                bottle.ProccesSpeed = Constants.COLOR_BOTTLE_FILLING_SPEED; // retrieve filling process

                SetLiquidSkin(_targetColorIndex);
                // Passes the negated current reservation to bottleImpl before the new color starts
                // filling.
                ReserveCapacity(-ReservedCapacity);
            }
            else
            {
                StartCoroutine(DestroyRoutine());
            }
        }


        // P R O C C E S I N G   M E T H O D S

        void SetFilled(float value)
        {
            luquidRenderer.material.SetFloat(_filledParamName, value);

            // min is the bottom edge of the liquid sprite and max the liquid surface; e.g. center
            // y 0, height 1, value 0.5 gives min -0.5 and max 0, so the top sprite sits at -0.015.
            var min = luquidRenderer.transform.localPosition.y - luquidRenderer.sprite.bounds.size.y * 0.5f;
            var max = min + luquidRenderer.sprite.bounds.size.y * value;

            luquidTopRenderer.transform.localPosition = new Vector3(
                luquidTopRenderer.transform.localPosition.x, max - 0.015f); // sub some size

            luquidTopRenderer.transform.localScale = Vector3.one * luquidScaleCurve.Evaluate(value);
        }

        void SetLiquidSkin(int index)
        {
            TargetColor = _colorEnumeration[index];
            targetChipRenderer.sprite = targetEnumeration[TargetColor];

            luquidRenderer.sprite = liquidEnumeration[TargetColor];
            luquidTopRenderer.sprite = liquidTopEnumeration[TargetColor];
        }


        IEnumerator DestroyRoutine()
        {
            #region Break game proccess, as linked things actions are animated

            AudioAssistant.Shot("BlockCrush");
            // Handlers are detached first so no fill events arrive while the destroy animation
            // plays.
            bottleImpl.OnFilled -= OnFilled;
            bottleImpl.OnProccesing -= OnProccesing;
            bottleImpl.OnEmptied -= OnEmptied;
            _animation.Play("Destroy");

            #endregion

            yield return new WaitWhile(() => _animation.isPlaying); // waiting for destroy anim end

            #region Retrieve field slot

            // The slot's entry in the blocks map is zeroed only after the animation, just before
            // gravity returns and the block is removed.
            FieldAssistant.main.field.blocks[slot.x, slot.y] = 0; // fix field map!

            slot.gravity = true; // retrieve chip with liquid bottle
            SlotGravity.Reshading();

            slot.SetBlock(null);
            Destroy(gameObject);

            #endregion
        }
    }
}
