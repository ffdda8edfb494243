/*
 * Hashes the first key_len characters of a string into a 32-bit value: full 12-character blocks
 * are packed little-endian into accumulators a, b and c and mixed, then the 0–11 leftover
 * characters are added and one final mix leaves the result in c.
 */
using UnityEngine;


public class Jenkins
{
	/// <summary>
	/// key_len must not exceed key.Length or indexing throws; each char is shifted as if it were
	/// one byte.
	/// </summary>
	public static uint JenkinsHashCode(string key,uint key_len, uint initval)
	{
		uint a,b,c,len;
		a = b = 0x9e3779b9;
		c = initval;	
		len = key_len;

		// k counts finished 12-character blocks. Example: key_len 14 gives one loop pass, so k = 1
		// and len = 2, and case 2 adds key[13] then key[12] into a.
		int k = 0;
		
		/* handle most of the key */
		while (len >= 12)
		{
			a += (uint)(key[k * 12 + 0] + (key[k * 12 + 1] << 8) + (key[k * 12 + 2] << 16)
				+ (key[k * 12 + 3] << 24));
			b += (uint)(key[k * 12 + 4] + (key[k * 12 + 5] << 8) + (key[k * 12 + 6] << 16)
				+ (key[k * 12 + 7] << 24));
			c += (uint)(key[k * 12 + 8] + (key[k * 12 + 9] << 8) + (key[k * 12 + 10] << 16)
				+ (key[k * 12 + 11] << 24));
			
			#region mix/hash
			a -= b; a -= c; a ^= (c>>13);
			b -= c; b -= a; b ^= (a<<8);
			c -= a; c -= b; c ^= (b>>13);
			a -= b; a -= c; a ^= (c>>12);
			b -= c; b -= a; b ^= (a<<16);
			c -= a; c -= b; c ^= (b>>5);
			a -= b; a -= c; a ^= (c>>3);
			b -= c; b -= a; b ^= (a<<10);
			c -= a; c -= b; c ^= (b>>15);
			#endregion
			k++;
			len -= 12;
		}
		
		// The length lands in c's low byte, which tail cases 9–11 leave untouched because they
		// shift by 8 or more.
		c += key_len;
		
		/* all the case statements fall through
		 */
		switch (len)
		{
		case 11:
			c += ((uint)key[k * 12 + 10] << 24);
			goto case 10;
		case 10:
			c += ((uint)key[k * 12 + 9] << 16);
			goto case 9;
		case 9:
			c += ((uint)key[k * 12 + 8]<<8);
			goto case 8;
			/* the first byte of c is reserved for the length */
		case 8:
			b += (uint)(key[k * 12 + 7] << 24);
			goto case 7;
		case 7:
			b += (uint)(key[k * 12 + 6] << 16);
			goto case 6;
		case 6:
			b += (uint)(key[k * 12 + 5] << 8);
			goto case 5;
		case 5:
			b += key[k * 12 + 4];
			goto case 4;
		case 4:
			a += (uint)(key[k * 12 + 3] << 24);
			goto case 3;
		case 3:
			a += (uint)(key[k * 12 + 2] << 16);
			goto case 2;
		case 2:
			a += (uint)(key[k * 12 + 1] << 8);
			goto case 1;
		case 1:
			a += key[k * 12];
			break;
		default:
			break;
		}
		
		#region mix/hash
		a -= b; a -= c; a ^= (c >> 13);
		b -= c; b -= a; b ^= (a << 8);
		c -= a; c -= b; c ^= (b >> 13);
		a -= b; a -= c; a ^= (c >> 12);
		b -= c; b -= a; b ^= (a << 16);
		c -= a; c -= b; c ^= (b >> 5);
		a -= b; a -= c; a ^= (c >> 3);
		b -= c; b -= a; b ^= (a << 10);
		c -= a; c -= b; c ^= (b >> 15);
		#endregion
		return c;
	}
}
