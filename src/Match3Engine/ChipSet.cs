/*
 * Keeps a static table of chip ids and their weights, and draws random chip ids from it. Every add
 * or remove calls Update, which turns regular weights into cumulative borders over 0..1 and
 * extra-chip percents into cumulative borders. GetRandomChipId then walks a list and returns the
 * first entry whose border reaches a Random.value roll. Extra chips are tried first with their own
 * roll; on a miss a fresh roll picks among regular chips. The table is shared by every caller
 * until Clear.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public static class ChipSet
    {
        /// <summary>
        /// One table entry: chip id, its weight (a percent for extra chips) and the cumulative
        /// border that Update computes from it.
        /// </summary>
        class Probability
        {
            public int num;
            public int probability;
            public float border;
        }

        private static bool hasExtraChips;
        static List<Probability> chipsProbability = new List<Probability>();
        static List<Probability> extraChipsProbability = new List<Probability>();

        /// <summary>
        /// Adds the id or overwrites its weight, so an id never gets a second entry in this list.
        /// </summary>
        public static void AddChip(int num, int probability)
        {
            var chip = chipsProbability.Find(x => x.num == num);
            if (chip == null)
            {
                chipsProbability.Add(new Probability() { num = num, probability = probability });
            }
            else
            {
                chip.probability = probability;
            }
            Update();
        }

        public static void AddExtraChip(int num, int probability)
        {
            var chip = extraChipsProbability.Find(x => x.num == num);
            if (chip == null)
            {
                extraChipsProbability.Add(new Probability() { num = num, probability = probability});
            }
            else
            {
                chip.probability = probability;
            }
            hasExtraChips = true;
            Update();
        }

        public static void RemoveExtraChip(int num)
        {
            var chip = extraChipsProbability.Find(x => x.num == num);
            if (chip != null)
            {
                extraChipsProbability.Remove(chip);
                hasExtraChips = extraChipsProbability.Count > 0;
            }
            Update();
        }

        /// <summary>
        /// Looks in extra chips only when the id is not a regular chip, so an id present in both
        /// lists loses only its regular entry per call.
        /// </summary>
        public static void RemoveChip(int num)
        {
            var chip = chipsProbability.Find(x => x.num == num);
            if (chip != null)
            {
                chipsProbability.Remove(chip);
            }
            else
            {
                chip = extraChipsProbability.Find(x => x.num == num);
                if(chip != null)
                {
                    extraChipsProbability.Remove(chip);
                    hasExtraChips = extraChipsProbability.Count > 0;
                }
            }
            Update();
        }

        public static bool HasChip(int num)
        {
            return chipsProbability.Exists(x => x.num == num) || (hasExtraChips && extraChipsProbability.Exists(x => x.num == num));
        }

        public static bool HasExtraChip(int num)
        {
            return hasExtraChips && extraChipsProbability.Exists(x => x.num == num);
        }

        /// <summary>
        /// Returns -1 for an id found in neither list; extra chips are searched only while any
        /// exist.
        /// </summary>
        public static int GetChipProbability(int num)
        {
            var chip = chipsProbability.Find(x => x.num == num);
            if (chip == null)
            {
                if(hasExtraChips)
                {
                    chip = extraChipsProbability.Find(x => x.num == num);
                }
            }
            return chip == null ? -1 : chip.probability;
        }

        public static void Clear()
        {
            chipsProbability.Clear();
            extraChipsProbability.Clear();
            hasExtraChips = false;
        }

        /// <summary>
        /// Example: extras with 5 and 10 percent sort to borders 0.05 and 0.15. A roll of 0.1
        /// returns the 10 percent chip, and a roll of 0.4 falls through to a new roll among regular
        /// chips. Returns 0 when no border reaches the roll, e.g. with no regular chips.
        /// </summary>
        public static int GetRandomChipId()
        {
            var prob = Random.value;
            if(hasExtraChips)
            {
                for (int i = 0; i < extraChipsProbability.Count; i++)
                {
                    if (extraChipsProbability[i].border >= prob)
                    {
                        return extraChipsProbability[i].num;
                    }
                }
                prob = Random.value;
            }
            for (int i = 0; i < chipsProbability.Count; i++)
            {
                if (chipsProbability[i].border >= prob)
                {
                    return chipsProbability[i].num;
                }
            }
            return 0;
        }

        /// <summary>
        /// Draws only from regular chips and ignores extra chips.
        /// </summary>
        public static int GetRandomBerryId()
        {
            var prob = Random.value;
            for (int i = 0; i < chipsProbability.Count; i++)
            {
                if (chipsProbability[i].border >= prob)
                {
                    return chipsProbability[i].num;
                }
            }
            return 0;
        }

        /// <summary>
        /// Weights of zero or less are stored back as 100 before summing. Example: weights 100, 50
        /// and 50 sum to 200 and give borders 0.5, 0.75 and 1.0, so a roll of 0.6 picks the second
        /// chip.
        /// </summary>
        static void Update()
        {
            float sum = 0;
            foreach(var probability in chipsProbability)
            {
                if(probability.probability <= 0)
                {
                    probability.probability = 100;
                }
                sum += probability.probability;
            }

            var sum2 = 0f;
            foreach (var probability in chipsProbability)
            {
                sum2 += probability.probability / sum;
                probability.border = sum2;
            }

            // Extra borders are percents divided by 100, not normalised, so their total sets how
            // often any extra chip is drawn at all. Sorting ascending puts the rarest first.
            if(hasExtraChips)
            {
                if (extraChipsProbability.Count > 1)
                {
                    extraChipsProbability.Sort((a, b) => a.probability - b.probability);
                }
                sum2 = 0f;
                foreach (var probability in extraChipsProbability)
                {
                    sum2 += probability.probability / 100f;
                    probability.border = sum2;
                }
            }
        }
    }
}
