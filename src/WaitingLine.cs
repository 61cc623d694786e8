using UnityEngine;
using System.Collections.Generic;

public class WaitingLine : MonoBehaviour {
	// Slot 0 is where the kids appear and is never held; the last slot is the counter.
	public List<Transform> slots = new List<Transform>();

	Kid[] kids;

	void Awake () {
		kids = new Kid[slots.Count];
	}

	public Transform GetSlotPosition(int slot) {
		return slots[slot];
	}

	public int GetLastSlotIndex() {
		return slots.Count - 1;
	}

	public Kid GetKid(int slot) {
		return kids[slot];
	}

	// The farthest free slot reached from 'from' without passing a held one (a destroyed kid holds none);
	// false when the next slot is held.
	public bool GetNextAvailableSlot(int from, out int slot) {
		slot = from;
		while (slot < GetLastSlotIndex() && kids[slot + 1] == null)
			slot++;
		return slot > from;
	}

	public void SetFreeSlot(int slot) {
		kids[slot] = null;
	}

	public void SetUsedSlot(int slot, Kid kid) {
		kids[slot] = kid;
	}
}
