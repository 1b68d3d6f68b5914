/*
 * Hands out stand positions for troops gathering around one building, recorded as points rounded
 * to one decimal near the building's XZ center. Slot2Building starts from the requested point.
 * When a stored slot lies too close, it rotates the candidate about the center, alternating sides
 * with a growing step, until a clear spot appears or the sweep limit is passed. SlotRand2Building
 * then moves an off-grid result onto a valid grid cell and adds a small jitter. The slots list is
 * the shared record of taken spots: Init must run first, and ClearSlot frees a spot.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class TroopSlots : MonoBehaviour {
	BuildingBound bound;
	public List<Slot> slots = new List<Slot>();
	float limitAngle = 360f;
	/// <summary>
	/// Degrees of arc per rotation step, before dividing by the radius; weight is recomputed from
	/// it on every try in Slot2Building.
	/// </summary>
	float angle = 40f;
	float weight = 2.4f;

	public void Init()
	{
		bound = GetComponent<BuildingBound>();
		slots.Clear();
	}
	/// <summary>
	/// Slot to de building
	/// </summary>
	public Vector2 SlotRand2Building(Vector2 slotPos,float r,GameObject finder)
    {
		// The spot stored in slots is this unjittered point, so ClearSlot by position needs it
		// rather than the value returned below.
		Vector2 affinedSlot = Slot2Building(slotPos, r, finder);
		if (!GridCoordinate.Instance.ValidPoint(affinedSlot))
		{
			var rect = FindRightGridRect(affinedSlot);
			return RandomSlotPos(rect.center);
		}
		return RandomSlotPos(affinedSlot);
    }

	public Vector2 Slot2Building(Vector2 slotPos,float r,GameObject finder)
	{
		bool assigned = false;
		int shakeValue = 0;
		float randAngle = 0f;
		Vector2 slotAnchor = new Vector2(slotPos.x, slotPos.y);

		// The first claimant keeps its requested point, only rounded like every later slot.
		if (slots.Count == 0)
		{
			slotPos.x = (float)Math.Round(slotPos.x, 1);
			slotPos.y = (float)Math.Round(slotPos.y, 1);
			Slot newSlot = new Slot(){ slot = slotPos, isStand = true,finder = finder};
			slots.Add(newSlot);
			return slotPos;
		}
		while (!assigned)
		{
			// Even and odd tries alternate sides with a growing step; with angle 40 and r 10 the
			// tries are 0, -4, 4, -8, 8 degrees and so on.
			if (shakeValue % 2 == 0)
			{
				randAngle = (shakeValue / 2) * (angle / r);
			}
			else
			{
				randAngle = -((shakeValue + 1) / 2) * (angle / r);
			}

			// Half-width of the clearance square is the arc length of one step, e.g. 4° ≈ 0.0698
			// rad × 10 ≈ 0.70 units.
			weight = GotAngleValue(Mathf.Abs(angle / r)) * r;
			slotPos = GetSlotAroundBuilding(slotAnchor,r,randAngle);
			
			// A candidate is stored only after the last slot is reached with no conflict; any
			// stored slot inside the square forces the next rotation, and a non-standing slot at
			// exactly this point is reclaimed in place.
			for (int i = 0; i < slots.Count; i++)
            {
				Slot assignedSlot = slots[i];
				if (PointInRect(assignedSlot.slot, slotPos, weight))
                {
					shakeValue++;
					slotPos = slotAnchor;
					break;
				}
				else if(assignedSlot.slot == slotPos && assignedSlot.isStand)
                {
					shakeValue++;
					slotPos = slotAnchor;
                    break;
				}
				else if (assignedSlot.slot == slotPos && !assignedSlot.isStand)
                {
					assignedSlot.isStand = true;
					assigned = true;
					return slotPos;
                } else if(i == slots.Count - 1)
                {
					assigned = true;
					Slot newSlot = new Slot(){ slot = slotPos, isStand = true,finder = finder};
					slots.Add(newSlot);
					return slotPos;
                }
            }
			// Only positive tries reach this limit: with r 10 it is 36°, met at try 18, and the
			// anchor is returned without being stored.
			if (GotAngleValue(randAngle) >= GotAngleValue(limitAngle / r))
            {
				return slotAnchor;
            }
        }
		return slotAnchor;
	}

	/// <summary>
	/// Rotates slotPos about the building center by randAngle degrees and rounds to one decimal so
	/// positions match stored slots; r divides and then multiplies the offset, e.g. center (0,0),
	/// point (10,0), r 10, 90° gives (0,10).
	/// </summary>
	public Vector2 GetSlotAroundBuilding(Vector2 slotPos,float r,float randAngle)
	{
		Vector2 affinedSlot = new Vector2(0f, 0f);
		Vector2 center = bound.CenterXZ;
		float angle = Mathf.Abs(randAngle);
		float x = 0f;
		float y = 0f;
		if (slotPos.x >= center.x && slotPos.y >= center.y)
		{
			x = Mathf.Abs((slotPos.x - center.x) / r);
			y = Mathf.Abs((slotPos.y - center.y) / r);

		}
		else if (slotPos.x < center.x && slotPos.y > center.y)
		{
			x = -Mathf.Abs((center.x - slotPos.x) / r);
			y = Mathf.Abs((slotPos.y - center.y) / r);
		}
		else if (slotPos.x < center.x && slotPos.y < center.y)
		{
			x = -Mathf.Abs((center.x - slotPos.x) / r);
			y = -Mathf.Abs((center.y - slotPos.y) / r);
		}
		else
		{
			x = Mathf.Abs((slotPos.x - center.x) / r);
			y = -Mathf.Abs((center.y - slotPos.y) / r);
		}

		affinedSlot.x = center.x + r * ((x) * Mathf.Cos(GotAngleValue(randAngle)) - (y) * Mathf.Sin(GotAngleValue(randAngle)));
		affinedSlot.y = center.y + r * ((y) * Mathf.Cos(GotAngleValue(randAngle)) + (x) * Mathf.Sin(GotAngleValue(randAngle)));

		affinedSlot.x = (float)Math.Round(affinedSlot.x, 1);
		affinedSlot.y = (float)Math.Round(affinedSlot.y, 1);
		return affinedSlot;
	}

	/// <summary>
	/// Frees the first standing slot owned by finder; the loop stops at once because Remove shifts
	/// the list under the index.
	/// </summary>
	public void ClearSlot(GameObject finder)
	{
		for (int i = 0; i < slots.Count; i++)
		{
			Slot slot = slots[i];
			if(slot.finder == finder && slot.isStand)
            {
				slot.isStand = false;
				slot.finder = null;
				slots.Remove(slot);
				break;
			}
		}
	}

	/// <summary>
	/// Matches the rounded position that Slot2Building stored.
	/// </summary>
	public void ClearSlot(Vector2 slotPos)
    {
		for (int i = 0; i < slots.Count; i++)
		{
			Slot slot = slots[i];
			if(slot.slot == slotPos && slot.isStand)
            {
				slot.isStand = false;
				slot.finder = null;
				slots.Remove(slot);
				break;
			}
		}
	}

	/// <summary>
	/// Degrees to radians.
	/// </summary>
	public float GotAngleValue(float randAngle)
	{
		return Mathf.PI / 180 * randAngle;
	}

	private bool PointInRect(Vector2 pos, Vector2 center, float weight)
    {
		Rect rect = new Rect(center.x - weight, center.y - weight, weight * 2, weight * 2);
		return rect.Contains(pos);
    }

	/// <summary>
	/// RandomFloat's result is divided by 10, so a value in [-2, 2] becomes a jitter of at most 0.2
	/// on each axis.
	/// </summary>
	Vector2 RandomSlotPos(Vector2 pos)
    {
		Vector2 pos2 = pos;
		var x = pos2.x + (float)(BattleManager.Instance.RandomFloat(-2f, 2f, 10000f, string.Empty, 0) / 10);
		var y = pos2.y + (float)(BattleManager.Instance.RandomFloat(-2f, 2f, 10000f, string.Empty, 0) / 10);
		return new Vector2(x, y);
	}

	/// <summary>
	/// Find the first effectively rect for point
	/// </summary>
    public Rect FindRightGridRect(Vector2 point)
    {
		// Starts from the 1×1 cell containing the point; each try moves the center one unit toward
		// x in (0,130) and y in (-105,0) where it lies outside them, then rebuilds the cell around
		// it.
		Vector2 basePoint = new Vector2(Mathf.Floor(point.x), Mathf.Floor(point.y));
		Rect firstGrid = new Rect(basePoint.x, basePoint.y, 1, 1);
		var p = firstGrid.center;

		while(true)
        {
			if (GridCoordinate.Instance.ValidPoint(firstGrid.center))
				return firstGrid;

			if (p.x >= 130)
				p.x -= 1;
			if (p.x <= 0)
				p.x += 1;
			if (p.y >= 0)
				p.y -= 1;
			if (p.y <= -105)
				p.y += 1;

			firstGrid = new Rect(p.x - firstGrid.width / 2, p.y - firstGrid.height / 2, firstGrid.width, firstGrid.height);
        }
    }
}
