/*
 * Builds a registry of message layouts. RegisterType splits a name=descriptor list, FieldValue
 * parses each descriptor into a base type, a referenced type ID and an element count, and SizeOf
 * turns that into a byte size stored on the field. A nested type's size is looked up in m_TypeDefs
 * at registration time, so a referenced type must be registered first for its size to count.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class FieldValue
{
	/// <summary>
	/// Parses a base-type letter, or '$' plus a decimal type ID, optionally followed by [n] for a
	/// fixed count or {n} for a variable one. Example: "i[4]" gives 'i' with count 4, and
	/// "$1005{8}" gives type ID 1005, count 8, m_isunfixed true, with m_basetype left as '$'.
	/// </summary>
	public FieldValue(string desc)
	{
		m_basetype = desc[0];
		m_typeID = 0;
		m_count = 1;
		m_isunfixed = false;

		// The appended '\0' is the end marker, so a descriptor without brackets still closes its
		// base type or ID.
		desc += '\0';
		int len = desc.Length;
		bool is_id_format = false;
		bool is_any_format = false;
		bool is_unfix_any_format = false;
		int dst_index = 0;

		for (int i = 0; i < len; ++i)
		{
			if ('$' == desc[i] && i == 0)
			{
				is_id_format = true;
				dst_index = i + 1;
				continue;
			}

			if (!is_any_format && !is_unfix_any_format)
			{
				if (('\0' == desc[i] || '[' == desc[i] || '{' == desc[i])) 
				{
					if (is_id_format)
					{
						string str_id = desc.Substring(dst_index, i - dst_index);
						m_typeID = Convert.ToUInt16(str_id);
					}
					else
					{
						m_basetype = desc[dst_index];
					}

					dst_index = i + 1;
				}
			}	

			if ('[' == desc[i])
			{
				is_any_format = true;
				continue;
			}

			if ('{' == desc[i])
			{
				is_unfix_any_format = true;
				continue;
			}

			if (']' == desc[i] && is_any_format)
			{
				string str_count = desc.Substring(dst_index, i - dst_index);
				m_count = Convert.ToInt32(str_count);
				dst_index = i + 1;
			}

			if ('}' == desc[i] && is_unfix_any_format)
			{
				string str_count  = desc.Substring(dst_index, i - dst_index);
				m_count = Convert.ToInt32(str_count);
				m_isunfixed = true;
				dst_index = i + 1;
			}
		}

	}

	public char m_basetype;
	public UInt16 m_typeID;
	public int	  m_count;
	/// <summary>
	/// Byte size set by LuaPacket.SizeOf; 0 for variable-length fields.
	/// </summary>
	public int    m_size;
	public bool   m_isunfixed;
};

public class TypeField
{
	public TypeField(string key,FieldValue value )
	{
		m_Key = key;
		m_Value = value;
	}
	public string m_Key;
	public FieldValue m_Value;
};

public class TypeFields
{
	public TypeFields()
	{
		m_FieldList = new Dictionary<int,TypeField>();
	}

	public void Add(int key, TypeField fv)
	{
		m_FieldList.Add(key,fv);
	}

	public int Count
	{
		get{return m_FieldList.Count;} 
	}

	public Dictionary<int,TypeField> m_FieldList;
};

public class LuaPacket
{	
	public const int MSG_HEADER_SIZE = 10;
	public const ushort MIN_TYPE_ID = 1;
	public const ushort MAX_TYPE_ID = 10000;
	public const ushort MSG_ID_BEGIN = 1001;	//消息ID开始

	public LuaPacket() 
	{
		m_TypeDefs = new Dictionary<ushort,TypeFields>();
	}
	/// <summary>
	/// Format is comma-separated name=descriptor pairs such as "hp=i,pos=f[3]". Returns -1 for an
	/// in-range ID that is already registered, else 0.
	/// </summary>
	public int RegisterType(ushort type_id,string fields_format)
	{
		if(CheckTypeRegistered(m_TypeDefs,type_id))
		{
			Debug.Log(string.Format("register duplicate type_id:[{0:d}]",type_id));
			return -1;
		}	
			
		string key = string.Empty;
		string value = string.Empty;

		fields_format +='\0'; 
		TypeFields type_field = new TypeFields();
		// The type is added before its fields are parsed, so a field naming its own ID is sized
		// from only the fields added ahead of it.
		m_TypeDefs.Add(type_id,type_field);
		int len = fields_format.Length;
		int dst_index = 0;
		for(int i = 0;i<len;++i)
		{
			char c = System.Convert.ToChar(fields_format[i]);

			if('=' == c)
			{
				 key = fields_format.Substring(dst_index, i-dst_index);
				 dst_index = i + 1;
			}
			else if (',' == c || '\0' == c)
			{
				value = fields_format.Substring(dst_index,i-dst_index);
				dst_index = i + 1;
				var fv = new FieldValue(value);
				fv.m_size =  SizeOf(fv);
				var field = new TypeField(key,fv);
				// Fields are keyed 0, 1, 2… in order; SizeOf(TypeFields) relies on these
				// contiguous keys.
				type_field.Add(type_field.Count,field);
			}
		}
		return 0;
	}

		//检查类型是否注册
	private bool CheckTypeRegistered(Dictionary<ushort,TypeFields> defs,ushort type_id)
	{
		// IDs outside 1..9999 always report as unregistered, so RegisterType does not treat them
		// as duplicates.
		if (type_id < MIN_TYPE_ID || type_id >= MAX_TYPE_ID)
		{
			return false;
		}
		if (defs.ContainsKey(type_id))
		{
			return true;
		}
		return false;
	}

	//计算TypeFields字段数据总长度
	private int SizeOf(TypeFields tfs)
	{
		int _size =0;
		for (int i = 0; i < tfs.Count; ++i)
		{
			TypeField child_field;
			tfs.m_FieldList.TryGetValue(i,out child_field);
			_size += SizeOf(child_field.m_Value);
		}
		return _size;
	}

	
	/// <summary>
	/// Returns bytes per element times count; strings, {n} fields and unregistered type references
	/// count as 0. Example: "$1005[2]" where type 1005 is "a=i,b=w" gives (4 + 2) * 2 = 12.
	/// </summary>
	private int SizeOf(FieldValue fv)
	{
		if (fv.m_isunfixed) 
		{
			return 0;
		}

		if ('l' == (fv.m_basetype)) 
		{
			return sizeof(Byte) * fv.m_count;
		}

		if (('b' == fv.m_basetype) || ('B' == fv.m_basetype) || 
		    ('S' == fv.m_basetype) || ('N' == fv.m_basetype)) 
		{
			return sizeof(Byte) * fv.m_count;
		}
		
		if ('w' == fv.m_basetype || 'W' == fv.m_basetype) 
		{
			return 2 * fv.m_count;
		}
		
		if ('i' == fv.m_basetype || 'I' == fv.m_basetype) 
		{
			return 4 * fv.m_count;
		}
		
		if ('f' == fv.m_basetype) 
		{
			return 4 * fv.m_count;
		}
		
		if ('d' == fv.m_basetype) 
		{
			return 8 * fv.m_count;
		}
		
		if ('s' == fv.m_basetype)
		{
			return 0;
		}

		if (0 != fv.m_typeID) 
		{
			if(CheckTypeRegistered(m_TypeDefs,fv.m_typeID))
			{
				TypeFields type_field = new TypeFields();
				m_TypeDefs.TryGetValue(fv.m_typeID,out type_field);
				return  (SizeOf(type_field)) * fv.m_count;
			}
		}
		return 0;
	}

	public Dictionary<ushort,TypeFields> m_TypeDefs;
};
