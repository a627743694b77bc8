/*
 * Holds one item's data as a serializable record and derives its display text and sprites from the
 * type, level and slug. Text properties build localization terms, such as "ItemsTitle/" or
 * "ItemsDescription/" plus the slug. Sprite properties pick entries from Settings.spriteLibrary.
 * Potion and scroll slugs are split on underscores, and their second and third parts form the term
 * or sprite name, so those slugs need at least three parts. ActionBarIcon and ItemScriptType are
 * looked up from substrings of the slug and cached on the instance once a non-null result is
 * found.
 */
namespace MelteVan {
	using UnityEngine;

	[System.Serializable]
	public class Item {

		/// <summary>
		/// The constructor sets this to -1.
		/// </summary>
		public int id;
		public int health;
		public int attack;
		/// <summary>
		/// Shown as a percentage by Feature1Text and used as a format argument in potion and scroll
		/// descriptions.
		/// </summary>
		public float value;
		/// <summary>
		/// Shown as a percentage by Feature2Text; it is only used in descriptions that have three
		/// placeholders.
		/// </summary>
		public float value2;
		public bool stackable;
		public int rarity;
		public ItemFeatureTypes featureType;
		public ItemFeatureTypes featureType2;
		/// <summary>
		/// Chooses the size term "item_size_&lt;level&gt;" and the potion sprite set, where 1 is
		/// small, 2 is medium and 3 is big.
		/// </summary>
		public int level;
		/// <summary>
		/// Key for localization terms, sprite names and script lookup; potions and scrolls need the
		/// form a_b_c, because parts b and c are read by index.
		/// </summary>
		public string slug;
		public SlotTypes slotType;
		public bool useOnPickup;
		/// <summary>
		/// In a description with one placeholder, this value is used instead of value whenever it
		/// is positive.
		/// </summary>
		public float usingTime;
		public bool realTime;
		public Currencies currency;
		public int price;
		public int score;
		public string pickUpSound;
		public string useSound;
		public ItemTypes itemType;
		public string googleProductId;
		public int cooldown;
        
		public string TitleText
		{
			get
			{
				// A potion or scroll title is assembled from three terms, not from one slug term.
				if (itemType == ItemTypes.Potion || itemType == ItemTypes.Scroll)
				{
					return GetPotionOrScrollTitle();
				}
				else
				{
                    I2.Loc.LocalizedString titleTerm = string.Concat("ItemsTitle/", slug);
                    return titleTerm.ToString();
				}
			}
		}

        private string GetPotionOrScrollTitle()
        {
            // For example, level 2 resolves the term "ItemsTitle/item_size_2".
            I2.Loc.LocalizedString termSizeToSolve = string.Format("ItemsTitle/{0}", string.Concat("item_size_", level));

            // The type name is lowercased, so a potion resolves "ItemsTitle/potion".
            I2.Loc.LocalizedString termTypeToSolve = string.Concat("ItemsTitle/", itemType.ToString().ToLower());
            string[] split = slug.Split('_');
            // For a slug "x_heal_big" the term is "ItemsTitle/heal_big"; a slug with fewer than
            // three parts throws IndexOutOfRangeException here.
            I2.Loc.LocalizedString termToSolve = string.Concat("ItemsTitle/", split[1], "_" , split[2]);

            // The result joins size, type and name with single spaces.
            return termSizeToSolve.ToString() + " " + termTypeToSolve.ToString() + " " + termToSolve.ToString();
        }

        public string DescriptionText
		{
			get
			{
                // Potions and scrolls get templated text filled with their numbers, and every
                // ingredient shares one fixed text.
                if (itemType == ItemTypes.Potion || itemType == ItemTypes.Scroll)
                {
                    return GetPotionOrScrollDescriptionText();
                }
                else if (itemType == ItemTypes.Ingredient) return I2.Loc.ScriptLocalization.ItemsDescription.ingredient;
                else
                {
                    I2.Loc.LocalizedString descriptionTerm = string.Concat("ItemsDescription/", slug);
                    return descriptionTerm.ToString();
                }
            }
		}

        private string GetPotionOrScrollDescriptionText()
        {
            string[] split = slug.Split('_');
            I2.Loc.LocalizedString term = string.Concat("ItemsDescription/", split[1], "_", split[2]);
            var text = term.ToString();
            // The number of placeholders is taken as the count of '{' characters, so "Heals {0}
            // over {1}s" gives 2.
            int parameters = text.Split('{').Length - 1;
            // Counts other than 1, 2 or 3 return the text unformatted.
            switch (parameters)
            {
                case 1:
                    // With usingTime 10 and value 25 this gives 10; with usingTime 0 it gives 25.
                    float newValue = usingTime > 0 ? usingTime : value;
                    text = string.Format(text, newValue);
                    break;
                case 2:
                    text = string.Format(text, value, usingTime);
                    break;
                case 3:
                    text = string.Format(text, value, value2, usingTime);
                    break;
            }
            return text;
        }

        /// <summary>
        /// Returns the raw term key and skips the special handling for potions and scrolls that
        /// DescriptionText applies.
        /// </summary>
        public string DescriptionTerm
		{
			get
			{
				return "ItemsDescription/" + slug;
			}
		}

		public Color TitleColor
		{
			get
			{
                // Always white, whatever the rarity.
                return Color.white;
            }
		}

		public string LevelText
		{
			get
			{
				return string.Format("{0}: {1}", I2.Loc.ScriptLocalization.Unsorted.ItemLevel, level);
			}
		}

		public string BonusText
		{
			get
			{
				string bonusTerm;
				// Empty when neither stat is positive; when both are positive only health is
				// shown, so health 5 and attack 3 gives "<health label>: 5".
				if (health <= 0 && attack <= 0) return "";
				else
				{
					if (health > 0)
						bonusTerm = I2.Loc.ScriptLocalization.Unsorted.ItemBonusHealth;
					else
						bonusTerm = I2.Loc.ScriptLocalization.Unsorted.ItemBonusAttack;
				}
				return string.Format("{0}: {1}", bonusTerm, health > 0 ? health : attack);
			}
		}

        public string Feature1Text
        {
            get
            {
                if (featureType == ItemFeatureTypes.None) return "";
                string featureTerm = GetFeatureTerm(featureType);
                // For example, a value of 15 gives "<feature label> 15%".
                return string.Format("{0} {1}%", featureTerm, value);
            }
        }

        public string Feature2Text
        {
            get
            {
                if (featureType2 == ItemFeatureTypes.None) return "";
                string featureTerm = GetFeatureTerm(featureType2);
                return string.Format("{0} {1}%", featureTerm, value2);
            }
        }

        /// <summary>
        /// Maps a feature to its localized label; an enum value without a case throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string GetFeatureTerm(ItemFeatureTypes fType)
        {
            switch (fType)
            {
                case ItemFeatureTypes.None:
                    return "";
                case ItemFeatureTypes.Crit:
                    return I2.Loc.ScriptLocalization.ItemFeatures.FeatureCrit;
                case ItemFeatureTypes.AttackSpeed:
                    return I2.Loc.ScriptLocalization.ItemFeatures.FeatureAttackSpeed;
                case ItemFeatureTypes.DamageReduction:
                    return I2.Loc.ScriptLocalization.ItemFeatures.FeatureDamageReduction;
                case ItemFeatureTypes.RunSpeed:
                    return I2.Loc.ScriptLocalization.ItemFeatures.FeatureRunSpeed;
                case ItemFeatureTypes.JumpHeight:
                    return I2.Loc.ScriptLocalization.ItemFeatures.FeatureJumpHeight;
                case ItemFeatureTypes.IgnoreStun:
                    return I2.Loc.ScriptLocalization.ItemFeatures.FeatureIgnoreStun;
                case ItemFeatureTypes.StunDuration:
                    return I2.Loc.ScriptLocalization.ItemFeatures.FeatureStunDuration;
                case ItemFeatureTypes.PotionDuration:
                    return I2.Loc.ScriptLocalization.ItemFeatures.FeaturePotionDuration;
                case ItemFeatureTypes.PotionStrength:
                    return I2.Loc.ScriptLocalization.ItemFeatures.FeaturePotionStrength;
                default:
                    throw new System.ArgumentOutOfRangeException("fType", fType, null);
            }
        }

        /// <summary>
        /// Sprite layers are indexed 0 back, 1 middle and 2 top; the appearance components hide a
        /// layer whose sprite is null.
        /// </summary>
        public Sprite BackSprite
		{
			get
			{
				return GetItemSprite(0);
			}
		}

		public Sprite MiddleSprite
		{
			get
			{
				return GetItemSprite(1);
			}
		}

		public Sprite TopSprite
		{
			get
			{
				return GetItemSprite(2);
			}
		}

		public Color PotionColor
		{
			get
			{
				return GetPotionColor();
			}
		}

		private Sprite actionBarIcon;
		public Sprite ActionBarIcon
		{
			get
			{
				// Uses the Unity object truth test, so a null or destroyed cached sprite triggers
				// the lookup again; a null lookup result is repeated on every access.
				return actionBarIcon ? actionBarIcon : actionBarIcon = GetSpriteBySlug();
			}
		}

		private System.Type itemScriptType = null;
		public System.Type ItemScriptType
		{
			get
			{
				// Only a non-null type is cached; a slug with no match repeats the substring
				// search on every access.
				return itemScriptType ?? (itemScriptType = GetScriptBySlug());
			}
		}

		public Sprite CurrencySprite
		{
			get
			{
				// Any currency other than Gold or Crystal has no sprite.
				switch (currency)
				{
					case Currencies.Gold:
						return Settings.spriteLibrary.coinImage;
                    case Currencies.Crystal:
                        return Settings.spriteLibrary.crystalImage;
					default:
						return null;
				}
			}
		}
		
		public Item()
		{
			id = -1;
		}
		
		// ***************************************
		// Private Methods
		// ***************************************
		
		private Sprite GetItemSprite(int spriteIndex)
		{
			// Equipment, ingredients and keys only have a back sprite, named by the slug; the
			// other layers are null.
			switch (itemType)
			{
				case ItemTypes.Equipment:
				case ItemTypes.Ingredient:
				case ItemTypes.Key:
					if (spriteIndex == 0) return GetSpriteByName(slug);
					else return null;
				case ItemTypes.Scroll:
					return GetScrollSpriteByLevel(spriteIndex, level);
				case ItemTypes.Potion:
					return GetPotionSpriteByLevel(spriteIndex, level);
				default: return null;
			}
		}

        private Sprite GetPotionSpriteByLevel(int spriteIndex, int itemLevel)
        {
            // Levels outside 1 to 3, and indices outside 0 to 2, give null.
            switch (itemLevel)
            {
                case 1:
                    switch (spriteIndex)
                    {
                        case 0: return Settings.spriteLibrary.potionSmallBack;
                        case 1: return Settings.spriteLibrary.potionSmallMiddle;
                        case 2: return Settings.spriteLibrary.potionSmallTop;
                        default: return null;
                    }
                case 2:
                    switch (spriteIndex)
                    {
                        case 0: return Settings.spriteLibrary.potionMediumBack;
                        case 1: return Settings.spriteLibrary.potionMediumMiddle;
                        case 2: return Settings.spriteLibrary.potionMediumTop;
                        default: return null;
                    }
                case 3:
                    switch (spriteIndex)
                    {
                        case 0: return Settings.spriteLibrary.potionBigBack;
                        case 1: return Settings.spriteLibrary.potionBigMiddle;
                        case 2: return Settings.spriteLibrary.potionBigTop;
                        default: return null;
                    }
                default: return null;
            }
        }

        private Sprite GetScrollSpriteByLevel(int spriteIndex, int itemLevel)
        {
            // Only level 1 scrolls have sprites; the middle layer is null, so no potion tint is
            // applied, and the top sprite is named from slug parts 1 and 2.
            switch (itemLevel)
            {
                case 1:
                    switch (spriteIndex)
                    {
                        case 0:
                            return Settings.spriteLibrary.scrollSmallBack;
                        case 2:
                            string[] split = slug.Split('_');
                            string spriteName = split[1] + "_" + split[2];
                            return GetSpriteByName(spriteName);
                        default: return null;
                    }
                default: return null;
            }

        }

        private Color GetPotionColor()
		{
			// The second slug part is matched, ignoring case, against the itemName entries in
			// Settings.gameSettings.potionColors, and the first match wins; a slug without an
			// underscore, or with no match, gives white.
			string[] split = slug.Split('_');
			if (split.Length <= 1) return Color.white;
			foreach (ItemColors itemColor in Settings.gameSettings.potionColors)
			{
				if (string.Equals(itemColor.itemName, split[1], System.StringComparison.CurrentCultureIgnoreCase))
				{
					return itemColor.itemColor;
				}
			}
			return Color.white;
		}

		private Sprite GetSpriteBySlug()
		{
			// The first substring match wins, so a slug containing "health" maps to the "health"
			// sprite through the "heal" test.
			if (slug.Contains("heal")) return GetSpriteByName("health");
			else if (slug.Contains("speed")) return GetSpriteByName("speed");
			else if (slug.Contains("jump")) return GetSpriteByName("jump");
			else if (slug.Contains("stink")) return GetSpriteByName("stink");
			else if (slug.Contains("insight")) return GetSpriteByName("insight");
			else if (slug.Contains("protection")) return GetSpriteByName("protection");
			else if (slug.Contains("freedom")) return GetSpriteByName("freedom");
			else if (slug.Contains("strength")) return GetSpriteByName("strength");
            else if (slug.Contains("greed")) return GetSpriteByName("greed");
            else if (slug.Contains("gecko")) return GetSpriteByName("gecko");
            else return null;
		}

		private System.Type GetScriptBySlug()
		{
            // Scroll slugs are tested first because "health_scroll" contains "heal" and
            // "speed_scroll" contains "speed"; if these tests were moved below the potion tests,
            // scrolls would resolve to potion scripts.
            if (slug.Contains("health_scroll"))
                return typeof(Item_HealthScroll);
            else if (slug.Contains("speed_scroll"))
                return typeof(Item_SpeedScroll);
            else if (slug.Contains("luck_scroll"))
                return typeof(Item_LuckScroll);
            else if (slug.Contains("heal"))
                return typeof(Item_HealPotion);
            else if (slug.Contains("speed"))
                return typeof(Item_SpeedPotion);
            else if (slug.Contains("jump"))
                return typeof(Item_JumpPotion);
            else if (slug.Contains("insight"))
                return typeof(Item_InsightPotion);
            else if (slug.Contains("stink"))
                return typeof(Item_StinkPotion);
            else if (slug.Contains("protection"))
                return typeof(Item_ProtectionPotion);
            else if (slug.Contains("freedom"))
                return typeof(Item_FreedomPotion);
            else if (slug.Contains("strength"))
                return typeof(Item_StrengthPotion);
            else if (slug.Contains("greed"))
                return typeof(Item_GreedPotion);
            else if (slug.Contains("gecko"))
                return typeof(Item_GeckoPotion);
            else if (slug.Contains("time"))
                return typeof(Item_TimePotion);
            else if (slug.Contains("resurrection"))
                return typeof(Item_ResurrectionScroll);
            else
                return null;
        }

		private Sprite GetSpriteByName(string spriteName)
		{
			// Every sprite lookup by name goes through the shared sprite library.
			return Settings.spriteLibrary.GetSpriteByName(spriteName);
		}
	}
}
