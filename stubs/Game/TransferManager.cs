// Stand-in for the game's transfer dispatcher (goods, services and vehicles between buildings): it keeps the offers; with no vehicles it matches none.
using System.Collections.Generic;
using ColossalFramework;
using UnityEngine;

public class TransferManager : Singleton<TransferManager>
{
	public enum TransferReason
	{
		None = -1,
		Grain,
		Logs,
		Oil,
		Ore,
		AnimalProducts,
		Flours,
		Paper,
		PlanedTimber,
		Petroleum,
		Plastics,
		Glass,
		Metals,
		LuxuryProducts,
		FloodWater
	}

	public struct TransferOffer
	{
		public int Priority;

		public ushort Building;

		public Vector3 Position;

		public int Amount;
	}

	public List<KeyValuePair<TransferReason, TransferOffer>> m_outgoingOffers = new List<KeyValuePair<TransferReason, TransferOffer>>();

	public void AddOutgoingOffer(TransferReason material, TransferOffer offer)
	{
		this.m_outgoingOffers.Add(new KeyValuePair<TransferReason, TransferOffer>(material, offer));
	}
}
