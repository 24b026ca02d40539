// Stand-in for the product's hidden integer resources. The product hides these values from a
// reader; they are not decoded here. The values below are placeholders chosen only to meet the
// rules of their callers (BankCommandController, CLOViewModelData), not the hidden values:
// 0 is greater than 1 and less than 2, 2 is a mask of more than one bit, 7 differs from 0, 4 is a
// memory bank the other scripts do not use, 10 (the default step) is not 0, 8 / 10 fits a byte,
// 9 is at most 100 and 20 is a multiple of 10.
using System;

public static class ResourceLookup
{
    public static int GetInt(int index)
    {
        switch (index)
        {
            case 0: return 2;
            case 1: return 1;
            case 2: return 3;
            case 4: return 40960;
            case 5: return 3;
            case 6: return 10;
            case 7: return 3;
            case 8: return 100000;
            case 9: return 100;
            case 10: return 1000;
            case 20: return 1000;
            default: throw new ArgumentOutOfRangeException(nameof(index), index, "No placeholder for this resource.");
        }
    }
}
