/*
 * An upgrade tree for one object, with three level tracks (A, B, C) and an unlock flag, kept as a
 * semicolon-separated string in one of ten save slots. Load picks the slot, parses it into the
 * nodes, writes it back and then calls ApplyUpgrades. ApplyUpgrades uses reflection to copy each
 * track's value for its current level onto a named field of a named component. Draw is called on
 * each GUI pass; it shows either a buy-to-unlock button or three rows of level buttons, spends
 * Money on purchases and returns the arrow-button direction. Draw changes levels and the unlock
 * flag but does not call Save or ApplyUpgrades itself.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Reflection;
using UnityScript.Lang;

[Serializable]
public class Upgrade : MonoBehaviour
{
        public NodeHolder Upgrades;
		public Texture2D MenuBG;
		public Texture2D MenuLY;
		public Texture2D TextureA;
		public Texture2D TextureB;
		public Texture2D TextureC;
		/// <summary>
		/// Save slot from 0 to 9. IndexToUpgrade falls back to slot 0 for any other value, while
		/// Save writes nothing for it.
		/// </summary>
		private int index;
		/// <summary>
		/// The menu grid pans so that a clicked button moves toward the screen center; centerOffset
		/// eases toward desiredCenterOffset.
		/// </summary>
		private Vector2 desiredCenterOffset;
		private Vector2 centerOffset;
		/// <summary>
		/// Fade of the whole menu, eased toward desiredAlpha on each Draw.
		/// </summary>
		private float alpha;
		private float desiredAlpha = 1;
		public virtual void Load (int i)
		{
			index = i;
			// An empty slot leaves the nodes' current values in place. With Node defaults, Save
			// then writes "-1;-1;-1;0".
			if (!String.IsNullOrEmpty(IndexToUpgrade()))
			{
				// Expects at least four fields, A;B;C;unlocked, for example "2;0;-1;1".
				String[] data = IndexToUpgrade().Split(';');
				Upgrades.UpgradeA.CurrentAmount = UnityBuiltins.parseInt(data[0]);
				Upgrades.UpgradeB.CurrentAmount = UnityBuiltins.parseInt(data[1]);
				Upgrades.UpgradeC.CurrentAmount = UnityBuiltins.parseInt(data[2]);
				// Any nonzero integer counts as unlocked.
				Upgrades.isUnlocked = Convert.ToBoolean(UnityBuiltins.parseInt(data[3]));
			}
			// Writes the parsed values back, so an empty slot is filled in straight away.
			Save();
			ApplyUpgrades();
		}
		public virtual string IndexToUpgrade ()
		{
			// Maps index 0–9 to its slot string; any other index reads slot 0.
			return (index == 0) ? GameManager._GlobalSave.Upgrade0 : (index == 1) ? GameManager._GlobalSave.Upgrade1 : (index == 2) ? GameManager._GlobalSave.Upgrade2 : (index == 3) ? GameManager._GlobalSave.Upgrade3 : (index == 4) ? GameManager._GlobalSave.Upgrade4 : (index == 5) ? GameManager._GlobalSave.Upgrade5 : (index == 6) ? GameManager._GlobalSave.Upgrade6 : (index == 7) ? GameManager._GlobalSave.Upgrade7 : (index == 8) ? GameManager._GlobalSave.Upgrade8 : (index == 9) ? GameManager._GlobalSave.Upgrade9 : GameManager._GlobalSave.Upgrade0;
		}
		public virtual void Save ()
		{
			if (index == 0)
			{
				// Same format that Load parses: three levels, then "1" if unlocked or "0" if not.
				GameManager._GlobalSave.Upgrade0 = Upgrades.UpgradeA.CurrentAmount.ToString() + ";" + Upgrades.UpgradeB.CurrentAmount.ToString() + ";" + Upgrades.UpgradeC.CurrentAmount.ToString() + ";" + ((!Upgrades.isUnlocked) ? "0" : "1");
			}
			if (index == 1)
			{
				GameManager._GlobalSave.Upgrade1 = Upgrades.UpgradeA.CurrentAmount.ToString() + ";" + Upgrades.UpgradeB.CurrentAmount.ToString() + ";" + Upgrades.UpgradeC.CurrentAmount.ToString() + ";" + ((!Upgrades.isUnlocked) ? "0" : "1");
			}
			if (index == 2)
			{
				GameManager._GlobalSave.Upgrade2 = Upgrades.UpgradeA.CurrentAmount.ToString() + ";" + Upgrades.UpgradeB.CurrentAmount.ToString() + ";" + Upgrades.UpgradeC.CurrentAmount.ToString() + ";" + ((!Upgrades.isUnlocked) ? "0" : "1");
			}
			if (index == 3)
			{
				GameManager._GlobalSave.Upgrade3 = Upgrades.UpgradeA.CurrentAmount.ToString() + ";" + Upgrades.UpgradeB.CurrentAmount.ToString() + ";" + Upgrades.UpgradeC.CurrentAmount.ToString() + ";" + ((!Upgrades.isUnlocked) ? "0" : "1");
			}
			if (index == 4)
			{
				GameManager._GlobalSave.Upgrade4 = Upgrades.UpgradeA.CurrentAmount.ToString() + ";" + Upgrades.UpgradeB.CurrentAmount.ToString() + ";" + Upgrades.UpgradeC.CurrentAmount.ToString() + ";" + ((!Upgrades.isUnlocked) ? "0" : "1");
			}
			if (index == 5)
			{
				GameManager._GlobalSave.Upgrade5 = Upgrades.UpgradeA.CurrentAmount.ToString() + ";" + Upgrades.UpgradeB.CurrentAmount.ToString() + ";" + Upgrades.UpgradeC.CurrentAmount.ToString() + ";" + ((!Upgrades.isUnlocked) ? "0" : "1");
			}
			if (index == 6)
			{
				GameManager._GlobalSave.Upgrade6 = Upgrades.UpgradeA.CurrentAmount.ToString() + ";" + Upgrades.UpgradeB.CurrentAmount.ToString() + ";" + Upgrades.UpgradeC.CurrentAmount.ToString() + ";" + ((!Upgrades.isUnlocked) ? "0" : "1");
			}
			if (index == 7)
			{
				GameManager._GlobalSave.Upgrade7 = Upgrades.UpgradeA.CurrentAmount.ToString() + ";" + Upgrades.UpgradeB.CurrentAmount.ToString() + ";" + Upgrades.UpgradeC.CurrentAmount.ToString() + ";" + ((!Upgrades.isUnlocked) ? "0" : "1");
			}
			if (index == 8)
			{
				GameManager._GlobalSave.Upgrade8 = Upgrades.UpgradeA.CurrentAmount.ToString() + ";" + Upgrades.UpgradeB.CurrentAmount.ToString() + ";" + Upgrades.UpgradeC.CurrentAmount.ToString() + ";" + ((!Upgrades.isUnlocked) ? "0" : "1");
			}
			if (index == 9)
			{
				GameManager._GlobalSave.Upgrade9 = Upgrades.UpgradeA.CurrentAmount.ToString() + ";" + Upgrades.UpgradeB.CurrentAmount.ToString() + ";" + Upgrades.UpgradeC.CurrentAmount.ToString() + ";" + ((!Upgrades.isUnlocked) ? "0" : "1");
			}
		}
		public virtual void ApplyUpgrades ()
		{
			for (int k = 0; k < 3; k++)
			{
				Node node = ((k == 0) ? Upgrades.UpgradeA : ((k == 1) ? Upgrades.UpgradeB : Upgrades.UpgradeC));
				if (!String.IsNullOrEmpty(node.Type))
				{
					// Type is resolved as a component type name on this GameObject.
					Component component = GetComponent(node.Type);
					int amount = node.CurrentAmount;
					FieldInfo[] fields = component.GetType().GetFields();
					for (int f = 0; f < fields.Length; f++)
					{
						FieldInfo fieldInfo = fields[f];
						// A level of -1 means nothing bought, so the field keeps its current
						// value.
						if (fieldInfo.Name == node.Field && node.CurrentAmount >= 0)
						{
							// Levels inside Amounts use that entry. Past the end, the last step is
							// extrapolated: with Amounts {10, 15, 25} and level 4, the value is 25
							// + (25 − 15) × (4 − 3 + 1) = 45. That path needs at least two
							// entries, and the target field must accept a float.
							fieldInfo.SetValue(component, (amount >= node.Amounts.Length) ? node.Amounts[node.Amounts.Length - 1] + (node.Amounts[node.Amounts.Length - 1] - node.Amounts[node.Amounts.Length - 2]) * (amount - node.Amounts.Length + 1) : node.Amounts[amount]);
						}
					}
				}
			}
			PoolManager.DestroyPool(gameObject.name);
		}
        /// <summary>
        /// Restarts the fade from transparent and recenters the grid.
        /// </summary>
        public virtual void DrawReset()
        {
			alpha = 0;
			desiredAlpha = 1;
			desiredCenterOffset = Vector2.zero;
			centerOffset = Vector2.zero;
        }
		public virtual  int Draw ()
		{
			// Moves alpha a frame-time fraction of the way to desiredAlpha, so it approaches 1
			// without overshooting.
			alpha = Mathf.Lerp(alpha, desiredAlpha, TimeManager.GetRealDeltaTime());
			GUI.depth = -10;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), MenuBG, ScaleMode.StretchToFill);
			Color c0 = GUI.color;
            // Sin / 5 − 0.2 ranges from −0.4 to 0, so the overlay pulses between alpha − 0.4 and
            // alpha.
            c0.a = alpha + (Mathf.Sin(Time.realtimeSinceStartup) / 5) - 0.2f;
			GUI.color = c0;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), MenuLY, ScaleMode.StretchToFill);
			Color c1 = GUI.color;
            c1.a = alpha;
			GUI.color = c1;
			centerOffset = Vector2.Lerp(centerOffset, desiredCenterOffset, TimeManager.GetRealDeltaTime() * 10);
			// The grid origin is the screen center shifted by the eased pan offset.
			Vector2 center = new Vector2(Screen.width, Screen.height) / 2 + centerOffset;
			if (!Upgrades.isUnlocked)
			{
				Boolean canUnlock = Upgrades.Cost <= GameManager._GlobalSave.Money;
				Rect rect = new Rect(center.x - 30, center.y - 30, 60, 60);
				SetColor(!canUnlock ? Color.grey : Color.white);
				// Unaffordable content takes the same blue tint used later for unavailable levels.
				GUI.contentColor = canUnlock ? Color.white : new Color(36f / 255f, 111f / 255f, 139f / 255f);
				if (canUnlock)
				{
					Color c2 = GUI.color;
                    // An affordable unlock pulses ten times faster than the background.
                    c2.a = alpha + (Mathf.Sin(Time.realtimeSinceStartup * 10) / 5) - 0.2f;
					GUI.color = c2;
				}
				// Hovering shows the cost and description in a 60-pixel strip at the bottom of the
				// screen.
				if (rect.Contains(Event.current.mousePosition))
				{
					GUI.contentColor = new Color(1f, 1f, 1f, 0.5f);
					SetColor(1f, 1f, 1f, 0.5f);
					GUI.Label(new Rect(0, Screen.height - 60, Screen.width, 60), Upgrades.Cost + " NC\n" + Upgrades.About);
				}
				// Affordability is checked again at click time before Money is spent.
				if (GUI.Button(rect, Upgrades.Icon) && Upgrades.Cost <= GameManager._GlobalSave.Money)
				{
					GameManager._GlobalSave.Money -= Upgrades.Cost;
					Upgrades.isUnlocked = true;
				}
				SetColor(1f, 1f, 1f);
				GUI.contentColor = Color.white;
			}
			else
			{
				// Once unlocked, the icon is drawn as a faint square the height of the screen,
				// centered horizontally.
				GUI.color = new Color(36f / 255f, 111f / 255f, 139f / 255f, 0.2f);
				if (Upgrades.Icon)
				GUI.DrawTexture(new Rect(Screen.width / 2 - Screen.height / 2, 0, Screen.height, Screen.height), Upgrades.Icon);
				for (int k = 0; k < 3; k++)
				{
					Node node = ((k == 0) ? Upgrades.UpgradeA : ((k == 1) ? Upgrades.UpgradeB : Upgrades.UpgradeC));
					if (!String.IsNullOrEmpty(node.Type))
					{
						// Evaluated left to right, a row is available if it is row C, or if A and
						// B are at equal levels, or if it is row A with a level of at least 0, or
						// if B is at its last listed level, or if it is row B with a level of at
						// least 0, or if A is at its last listed level. For example, with A at 0
						// and B at −1, row B is grey unless A has only one entry.
						bool available = (k == 2 || Upgrades.UpgradeA.CurrentAmount == Upgrades.UpgradeB.CurrentAmount) || (k == 0 && node.CurrentAmount >= 0) || Upgrades.UpgradeB.CurrentAmount == Upgrades.UpgradeB.Amounts.Length - 1 || (k == 1 && node.CurrentAmount >= 0) || Upgrades.UpgradeA.CurrentAmount == Upgrades.UpgradeA.Amounts.Length - 1;
						SetColor(!available ? Color.grey : Color.white);
						Texture2D texture = ((k == 0) ? TextureA : ((k == 1) ? TextureB : TextureC));
						if (texture)
						GUI.DrawTexture(new Rect(center.x - 25 - 43, center.y - 16 + 55 * k, 32, 32), texture, ScaleMode.ScaleToFit);
						// True only on row A, once every track has reached its last listed level;
						// row A then draws up to one level past its current one, priced and valued
						// by extrapolation.
						bool all = k == 0 && Upgrades.UpgradeA.CurrentAmount + 1 >= Upgrades.UpgradeA.Amounts.Length && Upgrades.UpgradeB.CurrentAmount + 1 >= Upgrades.UpgradeB.Amounts.Length && Upgrades.UpgradeC.CurrentAmount + 1 >= Upgrades.UpgradeC.Amounts.Length;
						for (int i = 0; i < ( (!all)  ?  node.Amounts.Length  :  node.CurrentAmount + 2); i++)
						{
							// Cost grows linearly: with the defaults of 500 and 1000, levels I, II
							// and III cost 500, 1500 and 2500.
							float cost = node.BaseCost + node.CostRaise * i;
							// Buttons are 50 pixels wide on a 55-pixel pitch, and rows are 55
							// pixels apart.
							Rect rect = new Rect(center.x - 25 + 55 * i, center.y - 25 + 55 * k, 50, 50);
							if (rect.Contains(Event.current.mousePosition))
							{
								// A negative alpha is an offset in SetColor, so the hovered state
								// draws at the fade alpha minus 0.5.
								SetColor(1f, 1f, 1f, -0.5f);
								// Same extrapolation as ApplyUpgrades; the Max keeps a
								// single-entry array from reading index −1, which gives a step of
								// 0.
								float amount = (i >= node.Amounts.Length)  ?  node.Amounts[node.Amounts.Length - 1] + (node.Amounts[node.Amounts.Length - 1] - node.Amounts[Mathf.Max(node.Amounts.Length - 2, 0)]) * (i - node.Amounts.Length + 1)  :  node.Amounts[i];
								GUI.Label(new Rect(0, Screen.height - 60, Screen.width, 60), cost + " NC\n" + ((node.Amounts.Length <= 1)  ?  (String.Format( "Gives {0} {1}.", gameObject.name, node.Field.ToLower() ))  :  (String.Format( "Upgrades {0}\'s {1} to {2}.", gameObject.name, node.Field.ToLower(), amount ))));
							}
							// A button is grey when its row is unavailable, when it is two or more
							// levels past the current one, or when it is the next level and cannot
							// be afforded.
							SetColor(!(!available || node.CurrentAmount + 2 <= i || available && node.CurrentAmount + 1 == i && cost > GameManager._GlobalSave.Money) ? Color.white : Color.grey);
							GUI.contentColor = !(!available || node.CurrentAmount + 2 <= i || available && node.CurrentAmount + 1 == i && cost > GameManager._GlobalSave.Money) ? Color.white : new Color(36f / 255f, 111f / 255f, 139f / 255f);
							// Only the next affordable level in an available row pulses.
							if (available && node.CurrentAmount + 1 == i && cost <= GameManager._GlobalSave.Money)
							{
								Color c3 = GUI.color;
                                c3.a = alpha + (Mathf.Sin(Time.realtimeSinceStartup * 10) / 5) - 0.2f;
								GUI.color = c3;
							}
							// Labels are Roman numerals starting at I; a click with too little
							// Money neither buys nor pans.
							if (GUI.Button(rect, ToRoman(i + 1)) && cost <= GameManager._GlobalSave.Money) 
							{
								// The two bounds together allow buying only level current + 1. The
								// cost is deducted and the level set, but nothing is saved or
								// applied here.
								if (available && node.CurrentAmount + 1 >= i && i > node.CurrentAmount)
								{
									GameManager._GlobalSave.Money -= cost;
							        node.CurrentAmount = i;
								}
								// Puts the clicked button's top-left corner at the screen center:
								// its x of center − 25 + 55i plus 25 − 55i gives center.
								desiredCenterOffset = new Vector2(25 - 55 * i, 25 - 55 * k);
							}
							SetColor(1f, 1f, 1f);
							GUI.contentColor = Color.white;
						}
					}
				}
			}
			
			// −1 for the left arrow, 1 for the right and 0 otherwise; if both are clicked in the
			// same call, right wins.
			int direction = 0;
			if (GUI.Button(new Rect(0, Screen.height / 2 - 25, 50, 50), "←"))
				direction = - 1;
			if (GUI.Button(new Rect(Screen.width - 50, Screen.height / 2 - 25, 50, 50), "→"))
				direction = 1;
			return direction;
		}
		/// <summary>
		/// Any alpha other than 1 is added to the fade alpha as an offset, while an alpha of
		/// exactly 1, including that of Color.grey, Color.white and three-argument colors, is
		/// replaced by the fade alpha. For example, SetColor(1, 1, 1, −0.5) at a fade of 0.8 gives
		/// 0.3.
		/// </summary>
		public virtual void SetColor (Color c)
		{
			if (c.a != 1)
			{
				c.a = c.a + alpha;
			}
			else
			{
				c.a = alpha;
			}
			GUI.color = c;
		}
		public virtual void SetColor (float r, float g, float b)
		{
			SetColor(new Color(r, g, b));
		}
		public virtual void SetColor (float r, float g, float b, float a)
		{
			SetColor(new Color(r, g, b, a));
		}
		/// <summary>
		/// Peels off the largest Roman value each call and recurses on the remainder: 14 gives "X"
		/// + ToRoman(4), then "IV" + ToRoman(0), for "XIV". Anything below 1 gives an empty string.
		/// </summary>
		public static string ToRoman (int number)
		{
			return (number >= 1) ? ((number < 1000) ? ((number < 900) ? ((number < 500) ? ((number < 400) ? ((number < 100) ? ((number < 90) ? ((number < 50) ? ((number < 40) ? ((number < 10) ? ((number < 9) ? ((number < 5) ? ((number < 4) ? "I" + ToRoman(number - 1) : "IV" + ToRoman(number - 4)) : "V" + ToRoman(number - 5)) : "IX" + ToRoman(number - 9)) : "X" + ToRoman(number - 10)) : "XL" + ToRoman(number - 40)) : "L" + ToRoman(number - 50)) : "XC" + ToRoman(number - 90)) : "C" + ToRoman(number - 100)) : "CD" + ToRoman(number - 400)) : "D" + ToRoman(number - 500)) : "CM" + ToRoman(number - 900)) : "M" + ToRoman(number - 1000)) : string.Empty;
		}
        
        [Serializable]
        public class NodeHolder
        {
            public Node UpgradeA;
            public Node UpgradeB;
            public Node UpgradeC;
            public Boolean isUnlocked;
            public Texture2D Icon;
            public String About;
            /// <summary>
            /// Money needed to unlock this tree; defaults to 1000.
            /// </summary>
            public float Cost;
            
			public NodeHolder ()
			{
                About = String.Empty;
                Cost = 1000;
			}
        }
        
        [Serializable]
        public class Node
        {
            /// <summary>
            /// Type is a component type name and Field the exact name of a public field on it.
            /// </summary>
            public String Type;
            public String Field;
            /// <summary>
            /// Value per level, indexed from 0; buttons past the end extrapolate from the last two
            /// entries.
            /// </summary>
            public float[] Amounts;
            public float BaseCost;
            public float CostRaise;
            /// <summary>
            /// Level bought, with −1 meaning none; purchases only ever raise it by one.
            /// </summary>
            public int CurrentAmount;
            
			public Node ()
			{
                Type = "Attack";
                Field = "Damage";
                BaseCost = 500;
                CostRaise = 1000;
                CurrentAmount = -1;
			}
        }
}
