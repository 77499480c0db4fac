/*
 * Builds and holds object pools for the match-3 board's chips and visual effects, one pool per
 * prefab assigned in the inspector. When the singleton initializes, Init first makes sure a
 * container transform exists. InitPools then wraps each prototype in a UnityPool whose factory
 * instantiates that prefab and fetches the wanted component, and Precache calls Cache on a subset
 * of the pools. Per-colour kinds keep a list of pools in the same order as their prototype list,
 * so Berry_Pools[i] instantiates Berry_Prototypes[i]. Other code reads the pools through public
 * properties whose setters are protected.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Match3Engine
{
    /// <summary>
    /// The pool properties stay null until Init has run InitPools.
    /// </summary>
    public class PoolManager : MonoSingleton<PoolManager>
    {
        /// <summary>
        /// Inspector-assigned prefabs. When their pools create an instance, the berry, starred
        /// berry, bomb and lizard lists are indexed from 0 to 5, so each must hold at least six
        /// entries.
        /// </summary>
        [Header("Prototypes:")]
        public List<GameObject> Berry_Prototypes;
        public List<GameObject> BerryWS_Prototypes;
        public List<GameObject> Bomb_Prototypes;
        /// <summary>
        /// Single prefabs each feed exactly one pool and must carry the component that pool's type
        /// names.
        /// </summary>
        public GameObject Rainbow_Prototype;
        public GameObject Juice_Prototype;
        public GameObject Nut_Prototype;
        public GameObject Cap_Prototype;
        /// <summary>
        /// Lizard prefabs are indexed 0 to 5 just like the berries, though their pools get no name
        /// string.
        /// </summary>
        public List<GameObject> Lizard_Prototypes;
        public GameObject Honey_Prototype;
        public GameObject Bombcorn_Prototype;
        public GameObject CollectChip_Prototype;
        public GameObject CollectRollerChip_Prototype;

        /// <summary>
        /// Berry crush needs six entries, grass crush two, and bomb crush and bomb blot six each.
        /// Bomb mix crush may hold any number, since its pools follow the list length.
        /// </summary>
        public List<GameObject> BerryCrushEffect_Prototypes;
        public List<GameObject> GrassCrushEffect_Prototypes;
        public List<GameObject> BombCrushEffect_Prototypes;
        public List<GameObject> BombMixCrushEffect_Prototypes;
        public List<GameObject> BombBlotEffect_Prototypes;
        public GameObject BombAppearEffect_Prototype;
        public GameObject RainbowCrushEffect_Prototype;
        public GameObject RainbowMixCrushEffect_Prototype;
        public GameObject RainbowChipsDefeatEffect_Prototype;
        public GameObject RainbowLightning_Prototype;
        public GameObject LockCrushEffect_Prototype;
        public GameObject IceCrushEffect_Prototype;
        public GameObject BlockCrushEffect_Prototype;
        public GameObject StoneCrushEffect_Prototype;
        public GameObject HoneyCrushEffect_Prototype;
        public GameObject BottleCrushEffect_Prototype;
        public GameObject SoilCrushEffect_Prototype;
        public GameObject ColorBoxCrushEffect_Prototype;
        public GameObject BombcornCrushEffect_Prototype;
        public GameObject BombcornDebrisEffect_Prototype;
        public GameObject HammerBoosterEffect_Prototype;
        public GameObject HammerBoosterCrushEffect_Prototype;

        /// <summary>
        /// Fly and ground effect prefabs, each wrapped in one pool.
        /// </summary>
        public GameObject FlyCoin_Prototype;
        public GameObject FlyEnergy_Prototype;
        public GameObject FlyHoney_Prototype;
        public GameObject FlyParticle_Prototype;
        public GameObject FlyLadybug_Prototype;

        public GameObject BombCollect_Prototype;

        public GameObject GroundCoin_Prototype;

        /// <summary>
        /// Parent passed to every pool. Init creates it under this object when it is not assigned.
        /// </summary>
        public Transform container;

        #region Pool variables

        /// <summary>
        /// One pool per berry prefab, in prototype order. Assigned in InitPools.
        /// </summary>
        public List<UnityPool<Berry>> Berry_Pools { get; protected set; }

        /// <summary>
        /// Starred berry pools, matched by index to BerryWS_Prototypes.
        /// </summary>
        public List<UnityPool<BerryWithStar>> BerryWS_Pools { get; protected set; }

        /// <summary>
        /// Bomb pools, matched by index to Bomb_Prototypes and named BombR0 to BombR5.
        /// </summary>
        public List<UnityPool<Bomb>> Bomb_Pools { get; protected set; }

        public UnityPool<Rainbow> Rainbow_Pool { get; protected set; }

        public UnityPool<Juice> Juice_Pool { get; protected set; }

        public UnityPool<Nut> Nut_Pool { get; protected set; }

        public UnityPool<Cap> Cap_Pool { get; protected set; }

        public List<UnityPool<Lizard>> Lizard_Pools { get; protected set; }

        public UnityPool<Honey> Honey_Pool { get; protected set; }

        public UnityPool<Bombcorn> Bombcorn_Pool { get; protected set; }

        /// <summary>
        /// Collect pools hand out the EffectBase component rather than ParticleEffectBase.
        /// </summary>
        public UnityPool<EffectBase> CollectChip_Pool { get; protected set; }

        public UnityPool<EffectBase> CollectRollerChip_Pool { get; protected set; }


        /// <summary>
        /// List sizes differ: six here, two for grass, six each for bomb crush and blot, and one
        /// per prototype for bomb mix.
        /// </summary>
        public List<UnityPool<ParticleEffectBase>> BerryCrushEffect_Pools { get; protected set; }

        public List<UnityPool<ParticleEffectBase>> GrassCrushEffect_Pools { get; protected set; }

        public List<UnityPool<ParticleEffectBase>> BombCrushEffect_Pools { get; protected set; }

        public List<UnityPool<ParticleEffectBase>> BombMixCrushEffect_Pools { get; protected set; }

        public List<UnityPool<ParticleEffectBase>> BombBlotEffect_Pools { get; protected set; }

        public UnityPool<ParticleEffectBase> BombAppearEffect_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> RainbowCrushEffect_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> RainbowMixCrushEffect_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> RainbowChipsDefeatEffect_Pool { get; protected set; }

        /// <summary>
        /// The only pool typed to SmoothLightning.
        /// </summary>
        public UnityPool<SmoothLightning> RainbowLightning_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> LockCrushEffect_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> IceCrushEffect_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> BlockCrushEffect_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> StoneCrushEffect_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> HoneyCrushEffect_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> BottleCrushEffect_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> SoilCrushEffect_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> ColorBoxCrushEffect_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> BombcornCrushEffect_Pool { get; protected set; }

        /// <summary>
        /// Built from BombcornDebrisEffect_Prototype.
        /// </summary>
        public UnityPool<EffectBase> CornDebrisEffect_Pool { get; protected set; }

        public UnityPool<EffectBase> HammerBoosterEffect_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> HammerBoosterCrushEffect_Pool { get; protected set; }


        public UnityPool<ParticleEffectBase> FlyCoin_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> FlyEnergy_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> FlyHoney_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> FlyParticle_Pool { get; protected set; }

        public UnityPool<EffectBase> FlyLadybug_Pool { get; protected set; }

        public UnityPool<ParticleEffectBase> BombCollect_Pool { get; protected set; }

        /// <summary>
        /// Built from GroundCoin_Prototype with the name GroundCoin.
        /// </summary>
        public UnityPool<ParticleEffectBase> GroundCoin_Pool { get; protected set; }
        #endregion

        /// <summary>
        /// MonoSingleton overriding
        /// </summary>
        protected override void Init()
        {
            base.Init();
            // A container assigned in the inspector is kept. Otherwise a new Pools object is
            // parented here with false, which keeps its local position, rotation and scale rather
            // than its world ones.
            if (container == null)
            {
                GameObject go = new GameObject("Pools");
                container = go.transform;
                container.SetParent(transform, false);
            }
            // The pools must exist before Precache, which calls Cache on them.
            InitPools();
            Precache();
           
        }

        /// <summary>
        /// Инициализация пулов
        /// </summary>
        protected void InitPools()
        {
            Berry_Pools = new List<UnityPool<Berry>>();
            BerryWS_Pools = new List<UnityPool<BerryWithStar>>();
            Bomb_Pools = new List<UnityPool<Bomb>>();
            Lizard_Pools = new List<UnityPool<Lizard>>();

            // Six passes, so each of the four per-colour lists ends with six pools.
            for (int i = 0; i < 6; i++)
            {
                // C# shares one for-loop variable across iterations, so a lambda capturing i
                // directly would read its final value 6 and index past the six prototypes. The
                // name strings use i directly, which works because they are built at once.
                int id = i;
                // The factory instantiates the prefab and returns its Berry component.
                // GetComponent gives null if the prefab lacks one, and InitPools itself creates no
                // object.
                Berry_Pools.Add(new UnityPool<Berry>(() => Instantiate(Berry_Prototypes[id]).GetComponent<Berry>(), container, "Berry" + i, false));
                BerryWS_Pools.Add(new UnityPool<BerryWithStar>(() => Instantiate(BerryWS_Prototypes[id]).GetComponent<BerryWithStar>(), container, "BerryWS" + i, false));
                // Lizard pools get null instead of a name string, as do grass and most crush pools
                // below.
                Lizard_Pools.Add(new UnityPool<Lizard>(() => Instantiate(Lizard_Prototypes[id]).GetComponent<Lizard>(), container, null, false));
                Bomb_Pools.Add(new UnityPool<Bomb>(() => Instantiate(Bomb_Prototypes[id]).GetComponent<Bomb>(), container, "BombR" + i, false));
            }

            // Single-prefab chip pools, each named after its kind.
            Rainbow_Pool = new UnityPool<Rainbow>(() => Instantiate(Rainbow_Prototype).GetComponent<Rainbow>(), container, "Rainbow", false);
            Juice_Pool = new UnityPool<Juice>(() => Instantiate(Juice_Prototype).GetComponent<Juice>(), container, "Juice", false);
            Nut_Pool = new UnityPool<Nut>(() => Instantiate(Nut_Prototype).GetComponent<Nut>(), container, "Nut", false);
            Honey_Pool = new UnityPool<Honey>(() => Instantiate(Honey_Prototype).GetComponent<Honey>(), container, "Honey", false);
            Cap_Pool = new UnityPool<Cap>(() => Instantiate(Cap_Prototype).GetComponent<Cap>(), container, "Cap", false);
            Bombcorn_Pool = new UnityPool<Bombcorn>(() => Instantiate(Bombcorn_Prototype).GetComponent<Bombcorn>(), container, "Bombcorn", false);

            CollectChip_Pool = new UnityPool<EffectBase>(() => Instantiate(CollectChip_Prototype).GetComponent<EffectBase>(), container, "CollectChip", false);
            CollectRollerChip_Pool = new UnityPool<EffectBase>(() => Instantiate(CollectRollerChip_Prototype).GetComponent<EffectBase>(), container, "CollectRollerChip", false);


            BerryCrushEffect_Pools = new List<UnityPool<ParticleEffectBase>>();
            GrassCrushEffect_Pools = new List<UnityPool<ParticleEffectBase>>();
            BombCrushEffect_Pools = new List<UnityPool<ParticleEffectBase>>();
            BombMixCrushEffect_Pools = new List<UnityPool<ParticleEffectBase>>();
            BombBlotEffect_Pools = new List<UnityPool<ParticleEffectBase>>();
            for (int i = 0; i < 6; i++)
            {
                int id = i;
                BerryCrushEffect_Pools.Add(new UnityPool<ParticleEffectBase>(() => Instantiate(BerryCrushEffect_Prototypes[id]).GetComponent<ParticleEffectBase>(), container, "BerryCrush" + i, false));
                // Only indices 0 and 1 get a grass pool, so grass prefabs past the second are not
                // used.
                if (i < 2)
                {
                    GrassCrushEffect_Pools.Add(new UnityPool<ParticleEffectBase>(() => Instantiate(GrassCrushEffect_Prototypes[id]).GetComponent<ParticleEffectBase>(), container, null, false));
                }
                // This test holds on every pass of the six-step loop, so bomb crush and bomb blot
                // each get six pools.
                if (i < 6)
                {
                    BombCrushEffect_Pools.Add(new UnityPool<ParticleEffectBase>(() => Instantiate(BombCrushEffect_Prototypes[id]).GetComponent<ParticleEffectBase>(), container, "BombCrushR" + i, false));
                }
                if (i < 6)
                {
                    BombBlotEffect_Pools.Add(new UnityPool<ParticleEffectBase>(() => Instantiate(BombBlotEffect_Prototypes[id]).GetComponent<ParticleEffectBase>(), container, "BombBlotR" + i, false));
                }
            }

            // Sized by the prototype list rather than fixed at six. An empty list gives an empty
            // pool list.
            for (int i = 0; i < BombMixCrushEffect_Prototypes.Count; i++)
            {
                // The per-pass copy keeps each factory tied to its own index.
                int id = i;
                BombMixCrushEffect_Pools.Add(new UnityPool<ParticleEffectBase>(() => Instantiate(BombMixCrushEffect_Prototypes[id]).GetComponent<ParticleEffectBase>(), container, "BombMixCrush" + i, false));
            }
            BombAppearEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(BombAppearEffect_Prototype).GetComponent<ParticleEffectBase>(), container, "BombAppear", false);
            RainbowCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(RainbowCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container, "RainbowCrush", false);
            RainbowMixCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(RainbowMixCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container, "RainbowMixCrush", false);
            RainbowChipsDefeatEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(RainbowChipsDefeatEffect_Prototype).GetComponent<ParticleEffectBase>(), container, "RainbowChipsDefeat", false);
            RainbowLightning_Pool = new UnityPool<SmoothLightning>(() => Instantiate(RainbowLightning_Prototype).GetComponent<SmoothLightning>(), container, "RainbowLightning", false);
            // Lock through hammer crush pools are all built with null as the name.
            LockCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(LockCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container, null, false);
            IceCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(IceCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container, null, false);
            BlockCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(BlockCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container, null, false);
            StoneCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(StoneCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container, null, false);
            HoneyCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(HoneyCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container, null, false);
            BottleCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(BottleCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container, null, false);
            SoilCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(SoilCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container, null, false);
            ColorBoxCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(ColorBoxCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container, null, false);
            BombcornCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(BombcornCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container, null, false);
            // Debris and hammer effects are typed EffectBase, so their prefabs need that component
            // rather than ParticleEffectBase.
            CornDebrisEffect_Pool = new UnityPool<EffectBase>(() => Instantiate(BombcornDebrisEffect_Prototype).GetComponent<EffectBase>(), container, null, false);
            HammerBoosterEffect_Pool = new UnityPool<EffectBase>(() => Instantiate(HammerBoosterEffect_Prototype).GetComponent<EffectBase>(), container, null, false);
            HammerBoosterCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(HammerBoosterCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container, null, false);

            // Fly pools carry names. FlyLadybug alone is typed EffectBase.
            FlyCoin_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(FlyCoin_Prototype).GetComponent<ParticleEffectBase>(), container, "FlyCoin", false);
            FlyEnergy_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(FlyEnergy_Prototype).GetComponent<ParticleEffectBase>(), container, "FlyEnergy", false);
            FlyHoney_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(FlyHoney_Prototype).GetComponent<ParticleEffectBase>(), container, "FlyHoney", false);
            FlyParticle_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(FlyParticle_Prototype).GetComponent<ParticleEffectBase>(), container, "FlyParticle", false);
            FlyLadybug_Pool = new UnityPool<EffectBase>(() => Instantiate(FlyLadybug_Prototype).GetComponent<EffectBase>(), container, "FlyLadybug", false);

            // Bomb collect pool, named BombCollect.
            BombCollect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(BombCollect_Prototype).GetComponent<ParticleEffectBase>(), container, "BombCollect", false);


            GroundCoin_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(GroundCoin_Prototype).GetComponent<ParticleEffectBase>(), container, "GroundCoin", false);

        }

        /// <summary>
        /// Calls Cache only for the berry crush, bomb crush, bomb mix, collect chip, bomb appear
        /// and rainbow pools. All other pools get no Cache call here.
        /// </summary>
        protected void Precache()
        {
            // Six berry crush pools at 10 each make a request of 60. The bomb crush loop below
            // adds another 60.
            for (int i = 0; i < BerryCrushEffect_Pools.Count; i++)
            {
                BerryCrushEffect_Pools[i].Cache(10);
            }

            for (int i = 0; i < BombCrushEffect_Pools.Count; i++)
            {
                BombCrushEffect_Pools[i].Cache(10);
            }

            // One per bomb mix prototype.
            for (int i = 0; i < BombMixCrushEffect_Pools.Count; i++)
            {
                BombMixCrushEffect_Pools[i].Cache(1);
            }

            // CollectRollerChip_Pool gets no Cache call, unlike CollectChip_Pool.
            CollectChip_Pool.Cache(10);

            BombAppearEffect_Pool.Cache(6);

            // Rainbow effects ask for 2 crush, 1 mix crush, 10 chip defeat and 15 lightning, a
            // total of 28.
            RainbowCrushEffect_Pool.Cache(2);
            RainbowMixCrushEffect_Pool.Cache(1);
            RainbowChipsDefeatEffect_Pool.Cache(10);
            RainbowLightning_Pool.Cache(15);
        }
    }
}
