/*
 * Gives out sorting orders for a sprite's layers from serialized base values. The visual orders
 * are fixed. Every FX, under and over getter instead returns its base plus a rotating counter.
 * Reading one of these getters therefore changes state, and consecutive callers get neighbouring
 * orders.
 */
using System;
using Dorretix;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dorretix
{
	[Serializable]
	public class SpriteAccesorData
	{
		public enum SortingOrder
		{
			UnderBack = 0,
			UnderFront = 100,
			OverFront = 200
		}

		public const int kNumVisuals = 64;
		public const int kExternalBufferSize = 5;

		[SerializeField] private int m_FXBackOrder;
		[SerializeField] private int m_UnderBackOrder;
		[SerializeField] private int m_VisualBackOrder;

		[SerializeField] private int m_UnderFrontOrder;
		[SerializeField] private int m_VisualFrontOrder;
		[SerializeField] private int m_OverFrontOrder;
		[SerializeField] private int m_FXFrontOrder;

		/// <summary>
		/// The counters are not marked for serialization, so each instance starts cycling from
		/// zero.
		/// </summary>
		private int m_FXBackCounter = 0;
		private int m_FXFrontCounter = 0;
		private int m_UnderBackCounter = 0;
		private int m_UnderFrontCounter = 0;
		private int m_OverFrontCounter = 0;

		public int FXBackOrder
		{
			get
			{
				// With a base of 10, successive reads return 10, 11, 12, 13, 14 and then 10 again,
				// because the counter wraps at kExternalBufferSize.
				int result = m_FXBackOrder + m_FXBackCounter;
				m_FXBackCounter = (++m_FXBackCounter) % (kExternalBufferSize);
				return result;
			}
		}
		public int FXFrontOrder
		{
			get
			{
				int result = m_FXFrontOrder + m_FXFrontCounter;
				m_FXFrontCounter = (++m_FXFrontCounter) % (kExternalBufferSize);
				return result;
			}
		}

		public int VisualFrontOrder
		{
			get { return m_VisualFrontOrder; }
		}
		
		public int VisualBackOrder
		{
			get { return m_VisualBackOrder; }
		}
		
		public int UnderBackOrder
		{
			get
			{
				int result = m_UnderBackOrder + m_UnderBackCounter;
				m_UnderBackCounter = (++m_UnderBackCounter) % (kExternalBufferSize);
				return result;
			}
		}

		public int UnderFrontOrder
		{
			get
			{
				int result = m_UnderFrontOrder + m_UnderFrontCounter;
				m_UnderFrontCounter = (++m_UnderFrontCounter) % (kExternalBufferSize);
				return result;
			}
		}

		public int OverFrontOrder
		{
			get
			{
				int result = m_OverFrontOrder + m_OverFrontCounter;
				m_OverFrontCounter = (++m_OverFrontCounter) % (kExternalBufferSize);
				return result;
			}
		}

		/// <summary>
		/// UnderBack and UnderFront map to their own getters. Any other value, including numbers
		/// outside the enum, gets the over-front order.
		/// </summary>
		public int GetSortingOrder(SortingOrder order) {
			switch (order) {
				case SortingOrder.UnderBack:
					return UnderBackOrder;
				case SortingOrder.UnderFront:
					return UnderFrontOrder;
				default:
					return OverFrontOrder;
			}
		}
	}
}
