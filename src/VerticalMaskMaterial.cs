/*
 * Supplies a vertical mask to the sprite mask base. The bottom and top ratios become x and y of
 * the vector set on the _VerticalMask property.
 */
using System;
using UnityEngine;

namespace Dorretix
{
	
	
	[ExecuteInEditMode]
	public class VerticalMaskMaterial : ISpriteMaskMaterial
	{
		[SerializeField, Range(0.0f, 1.0f)] private float m_Bottom;
		[SerializeField, Range(0.0f, 1.0f)] private float m_Top = 1f;
	    
		private static int ms_VerticalMaskID = Shader.PropertyToID("_VerticalMask");
		
		protected override Vector3 GetMaskVector()
		{
			return new Vector4(m_Bottom, m_Top,0f,0f);
		}

		protected override int GetMaskID()
		{
			return ms_VerticalMaskID;
		}
	}
}
