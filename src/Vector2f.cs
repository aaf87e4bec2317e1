/// <summary>
/// A two-float value type with component-wise equality, a hash, a string form and six preset
/// vectors.
/// </summary>
public struct Vector2f
{
    public float x;
    public float y;

    public Vector2f(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public override bool Equals(object other)
    {
        if (!(other is Vector2f))
        {
            return false;
        }

        Vector2f vector2D = (Vector2f)other;
        // Uses exact ==, so a NaN component makes a vector unequal even to itself, while 0 and -0
        // compare equal.
        return x == vector2D.x && y == vector2D.y;
    }

    public override string ToString()
    {
        return string.Format(BarKeys.StringTable.gwe() + x.ToString() + BarKeys.StringTable.it() + y.ToString());
    }

    public override int GetHashCode()
    {
        // << binds before ^, so this is x's hash XOR (y's hash shifted left by 2), and swapping x
        // and y usually changes the result.
        return x.GetHashCode() ^ y.GetHashCode() << 2;
    }

    public static readonly Vector2f zero = new Vector2f(0f, 0f);
    public static readonly Vector2f one = new Vector2f(1f, 1f);
    public static readonly Vector2f right = new Vector2f(1f, 0f);
    public static readonly Vector2f left = new Vector2f(-1f, 0f);
    public static readonly Vector2f up = new Vector2f(0f, 1f);
    public static readonly Vector2f down = new Vector2f(0f, -1f);
}
