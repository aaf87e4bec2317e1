/*
 * Holds two values immutably and compares by value. Equals and GetHashCode both work on the two
 * components through the default comparers, keeping the two methods consistent. ToString formats
 * both components with a format string from the table. Only the second value is exposed.
 */
using System;
using System.Collections.Generic;

internal sealed class Pair<TFirst, TSecond>
{
	private readonly TFirst first;

	private readonly TSecond second;

	public TSecond Second => second;

	[System.Diagnostics.DebuggerHidden]
	public Pair(TFirst firstValue, TSecond secondValue)
	{
		first = firstValue;
		second = secondValue;
	}

	[System.Diagnostics.DebuggerHidden]
	public override bool Equals(object value)
	{
		Pair<TFirst, TSecond> other = value as Pair<TFirst, TSecond>;
		// A pair equal by reference matches at once. A null argument, or one that is not this
		// exact closed Pair type, makes the cast yield null and the result false.
		return (object)this == other || (other != null && EqualityComparer<TFirst>.Default.Equals(first, other.first) && EqualityComparer<TSecond>.Default.Equals(second, other.second));
	}

	[System.Diagnostics.DebuggerHidden]
	public override int GetHashCode()
	{
		// Both component hashes are folded in by multiply-and-add, with null components hashing to
		// zero through the default comparer, so pairs equal under Equals hash alike.
		return (unchecked(1011491207 * -1521134295 + EqualityComparer<TFirst>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<TSecond>.Default.GetHashCode(second));
	}

	[System.Diagnostics.DebuggerHidden]
	public override string ToString()
	{
		object[] values = new object[2];
		// Null components stay null in the argument array, and string.Format renders null
		// arguments as empty text.
		values[0] = first != null ? first.ToString() : null;
		values[1] = second != null ? second.ToString() : null;
		return string.Format(null, BarKeys.StringTable.amw(), values);
	}
}
