/*
 * Keys a pool either by a prefab object or by a type, never both. Equals matches only keys of the
 * same kind. It compares prefabs with UnityEngine.Object equality and types by their Type objects.
 */
using System;
using Object = UnityEngine.Object;

namespace Dorretix
{
    public readonly struct PoolUID : IEquatable<PoolUID>, IFormattable
    {
        public bool IsPrefab => m_IsPrefabUID;
        
        private PoolUID(Object prefab)
        {
            m_Prefab = prefab;
            m_IsPrefabUID = true;
            m_Type = null;
        }
        
        private PoolUID(Type type)
        {
            m_Type = type;
            m_IsPrefabUID = false;
            m_Prefab = null;
        }

        public static PoolUID FromType(Type type)
        {
            return new PoolUID(type);
        }

        public static PoolUID FromPrefab(Object prefab)
        {
            return new PoolUID(prefab);
        }

        public bool Equals(PoolUID other)
        {
            if (m_IsPrefabUID)
            {
                return other.m_IsPrefabUID && m_Prefab == other.m_Prefab;
            }
            else
            {
                return !other.m_IsPrefabUID && m_Type == other.m_Type;
            }
        }

        /// <summary>
        /// Ignores the format arguments. A prefab key prints the object, and a type key prints the
        /// type's short name without its namespace.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (m_IsPrefabUID)
            {
                return m_Prefab.ToString();
            }
            return m_Type.Name;
        }
        
        private readonly bool     m_IsPrefabUID;
        private readonly Object   m_Prefab;
        private readonly Type     m_Type;
    }
}
