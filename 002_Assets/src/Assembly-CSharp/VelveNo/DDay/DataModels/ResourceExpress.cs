/*
 * Five-part resource amount (gold, wood, stone, steel, diamond) with element-wise arithmetic and
 * comparison operators. Every operator and factory builds a new instance; Limit is the only method
 * that changes one in place. The ordering operators form a partial order, so !(a < b) does not
 * imply a >= b. Equality by == compares values, but Equals and GetHashCode keep reference
 * identity.
 */
using System;

namespace VelveNo.DDay.DataModels
{
	public class ResourceExpress
	{
		public double Gold;
		public double Wood;
		public double Stone;
		public double Steel;
		public double Diamond;

        /// <summary>
        /// Builds a fresh all-zero instance on every read, so callers can change the result without
        /// affecting other holders.
        /// </summary>
        public static ResourceExpress Zero { get { return From(0); } }

        /// <summary>
        /// Reads the logged-in user's totals, mapping Iron into Steel and Diamonds into Diamond;
        /// returns zero when no user data is loaded.
        /// </summary>
        public static ResourceExpress CurrentResourceExpress
        {
            get
            {
                if (NetworkDataAcquisition.LogonUserJson == null)
                {
                    return Zero;
                }
                else
                {
                    return From(NetworkDataAcquisition.LogonUserJson.UserBase.Gold, NetworkDataAcquisition.LogonUserJson.UserBase.Wood, NetworkDataAcquisition.LogonUserJson.UserBase.Stone, NetworkDataAcquisition.LogonUserJson.UserBase.Iron, NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds);
                }
            }
        }

		/// <summary>
		/// Both overrides defer to object, so two separate instances with equal amounts differ
		/// under Equals and dictionary lookups, though == reports them equal.
		/// </summary>
		public override bool Equals (object obj)
		{
			return base.Equals (obj);
		}

		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}

		/// <summary>
		/// Clamps each component down to the bound and never raises one. For example, Gold 500 and
		/// Wood 100, limited by Gold 300 and Wood 200, gives Gold 300 and Wood 100.
		/// </summary>
		public void Limit (ResourceExpress uppper)
		{
			Gold = Math.Min (Gold, uppper.Gold);
			Wood = Math.Min (Wood, uppper.Wood);
			Stone = Math.Min (Stone, uppper.Stone);
			Steel = Math.Min (Steel, uppper.Steel);
			Diamond = Math.Min (Diamond, uppper.Diamond);
		}



		public static ResourceExpress From (double value)
		{
			return new ResourceExpress () { Gold = value, Wood = value, Stone = value, Steel = value , Diamond = value };
		}

		public static ResourceExpress From (double gold, double wood, double stone, double steel,double diamond)
		{
			return new ResourceExpress () { Gold = gold, Wood = wood, Stone = stone, Steel = steel ,Diamond = diamond};
		}

		public override string ToString ()
		{
			return string.Format ("当前资源:金币:{0},木材:{1},石头:{2},钢材:{3},钻石:{4}", Gold, Wood, Stone, Steel, Diamond);
		}

		public static ResourceExpress operator+ (ResourceExpress r1, ResourceExpress r2)
		{
			return new ResourceExpress () {
				Gold = r1.Gold + r2.Gold,
				Wood = r1.Wood + r2.Wood,
				Stone = r1.Stone + r2.Stone,
				Steel = r1.Steel + r2.Steel,
				Diamond = r1.Diamond + r2.Diamond
			};
		}

		public static ResourceExpress operator- (ResourceExpress r1, ResourceExpress r2)
		{
			return new ResourceExpress () {
				Gold = r1.Gold - r2.Gold,
				Wood = r1.Wood - r2.Wood,
				Stone = r1.Stone - r2.Stone,
				Steel = r1.Steel - r2.Steel,
				Diamond = r1.Diamond - r2.Diamond
			};
		}

		/// <summary>
		/// Only amount-times-number is defined, so q * r does not compile.
		/// </summary>
		public static ResourceExpress operator* (ResourceExpress r, double q)
		{
			return new ResourceExpress () {
				Gold = r.Gold * q,
				Wood = r.Wood * q,
				Stone = r.Stone * q,
				Steel = r.Steel * q,
				Diamond = r.Diamond * q
			};
		}

		/// <summary>
		/// Strict partial order: every component must be no greater and at least one smaller.
		/// (1,2,3,4,5) &lt; (1,2,3,4,6) is true, while (1,0,0,0,0) and (0,1,0,0,0) compare false
		/// both ways.
		/// </summary>
		public static bool operator< (ResourceExpress r1, ResourceExpress r2)
		{
			return r1.Gold <= r2.Gold && r1.Wood <= r2.Wood && r1.Stone <= r2.Stone && r1.Steel <= r2.Steel && r1.Diamond<=r2.Diamond 
				&& !(r1.Gold == r2.Gold && r1.Wood == r2.Wood && r1.Stone == r2.Stone && r1.Steel == r2.Steel && r1.Diamond==r2.Diamond);
		}

		public static bool operator> (ResourceExpress r1, ResourceExpress r2)
		{
			return r1.Gold >= r2.Gold && r1.Wood >= r2.Wood && r1.Stone >= r2.Stone && r1.Steel >= r2.Steel && r1.Diamond>=r2.Diamond
				&& !(r1.Gold == r2.Gold && r1.Wood == r2.Wood && r1.Stone == r2.Stone && r1.Steel == r2.Steel && r1.Diamond==r2.Diamond);
		}

        public static bool operator >=(ResourceExpress r1, ResourceExpress r2)
        {
            return r1.Gold >= r2.Gold && r1.Wood >= r2.Wood && r1.Stone >= r2.Stone && r1.Steel >= r2.Steel && r1.Diamond >= r2.Diamond;
        }

        public static bool operator <=(ResourceExpress r1, ResourceExpress r2)
        {
            return r1.Gold <= r2.Gold && r1.Wood <= r2.Wood && r1.Stone <= r2.Stone && r1.Steel <= r2.Steel && r1.Diamond <= r2.Diamond;
        }

		/// <summary>
		/// Two nulls are equal and one null is unequal; otherwise all five doubles must match
		/// exactly.
		/// </summary>
		public static bool operator== (ResourceExpress r1, ResourceExpress r2)
		{
			if (object.ReferenceEquals (r2, null)) {
				return object.ReferenceEquals (r1, null);
			} else if (object.ReferenceEquals (r1, null)) {
				return false;
			} else {
				return
					(r1.Gold == r2.Gold && r1.Wood == r2.Wood && r1.Stone == r2.Stone && r1.Steel == r2.Steel && r1.Diamond==r2.Diamond);
			}
		}

		public static bool operator!= (ResourceExpress r1, ResourceExpress r2)
		{
			return !(r1 == r2);
		}

		public static ResourceExpress operator- (ResourceExpress r1)
		{
			return new ResourceExpress () {
				Gold = -r1.Gold,
				Wood = -r1.Wood,
				Stone = -r1.Stone,
				Steel = -r1.Steel,
				Diamond = -r1.Diamond
			};
		}
	}
}
