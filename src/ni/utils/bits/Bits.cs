namespace ni.utils.bits
{
	/// <summary>
	/// Growable set of bits; an entity's component mask, and the pattern a pool query matches
	/// against.
	/// </summary>
	public class Bits
	{
		private ulong[] myWords = new ulong[1];

		public void set(int index)
		{
			int word = index >> 6;
			if (word >= myWords.Length)
			{
				System.Array.Resize(ref myWords, word + 1);
			}
			myWords[word] |= 1UL << (index & 63);
		}

		public void unset(int index)
		{
			int word = index >> 6;
			if (word < myWords.Length)
			{
				myWords[word] &= ~(1UL << (index & 63));
			}
		}

		public bool get(int index)
		{
			int word = index >> 6;
			return word < myWords.Length && (myWords[word] & (1UL << (index & 63))) != 0;
		}

		public void clear()
		{
			System.Array.Clear(myWords, 0, myWords.Length);
		}

		/// <summary>
		/// True when every bit set in other is set here too.
		/// </summary>
		public bool containsAll(Bits other)
		{
			for (int i = 0; i < other.myWords.Length; i++)
			{
				ulong mine = i < myWords.Length ? myWords[i] : 0UL;
				if ((other.myWords[i] & ~mine) != 0)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A copy of this set.
		/// </summary>
		public Bits copy()
		{
			Bits copy = new Bits();
			copy.myWords = (ulong[])myWords.Clone();
			return copy;
		}
	}
}
