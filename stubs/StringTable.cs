// Stand-in for the decoder of the program's hidden strings (StringTable.lo / StringTable.Get),
// which is not in the files. It decodes nothing: each call gives back a marker made from the id
// it was asked for, so the callers run and their logs show which hidden string was wanted.

public static class StringTable
{
    public static string lo(int id)
    {
        return "{" + id.ToString() + "}";
    }

    public static string Get(int id)
    {
        return lo(id);
    }
}
