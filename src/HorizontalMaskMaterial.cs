/*
 * Supplies a horizontal mask to the sprite mask base. The left and right ratios become x and y of
 * the vector set on the _HorizontalMask property.
 */
using System;
using UnityEngine;

namespace Dorretix
{
	
	
	[ExecuteInEditMode]
	public class HorizontalMaskMaterial : ISpriteMaskMaterial
	{
		[SerializeField, Range(0.0f, 1.0f)] private float m_Left;
		[SerializeField, Range(0.0f, 1.0f)] private float m_Right = 1f;
	    
		private static int ms_HorizontalMaskID = Shader.PropertyToID("_HorizontalMask");
		
		protected override Vector3 GetMaskVector()
		{
			return new Vector4(m_Left, m_Right,0f,0f);
		}

		protected override int GetMaskID()
		{
			return ms_HorizontalMaskID;
		}
	}
}
