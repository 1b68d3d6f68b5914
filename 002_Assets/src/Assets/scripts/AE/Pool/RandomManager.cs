/*
 * Serves pseudo-random numbers from a fixed float table rather than a generator. The table is
 * decompressed and parsed once in the constructor and read in a cycle through one shared index.
 * After Init, the same sequence of calls therefore returns the same values. GetBaseValue maps one
 * or more entries into a requested range. It has separate rules for zero bounds, for ranges that
 * cross zero, and for same-sign ranges, where entries below the ratio of the bounds are re-drawn.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class RandomManager
{
	public static RandomManager Instance;

	/// <summary>
	/// Creating a new instance replaces the static Instance. The table is built only here.
	/// </summary>
	public RandomManager()
	{
		Instance = this;
		randomList = JsonHelper.ToObjects<List<float>>(GZipHelper.Decompress("QlpoOTFBWSZTWXymEDMAFsRaAEAAAAd/4AAKYBj+MFBKXwAAb53rdupdud3Y7JbcNWVdzFt3NrpJy1rss7tNto2NzrbpO5zd3dl22d1rdbl2rI7Tbdda18VP0NNMqlTTCKe0xNTVKmmFMABNCKewielUmgRU/xDJKqb9VMEnqqgA0G/z/ofjf1fC8s/MmsK+wrAz3bKyTCTy7NYzido2YbE3G3Ii8QuwqwbSpRuSLSk922kARlBbcEYMW4lBHmXuTMpaqRR2zVuNYbKRWqsdG2Fgwbq3RJYMUo48AlvLWKFvKMnw0WNjFXlWVoWUgBdKxbCJwPdMjSZFjWroO90E3gB07LbfxqzNwSlpFgqiMV7Fdg7To0DSzdubErVYCiTieAx1ZwXeUbuVezTdOB4jNrbzTcLnQud3cMXaNAl5Jacp4VAKykKsAnLrAaV7tMUtOfLWjMwNvciBT2oh8kKDDrJFKhe4KRjZ1Fwy1LmfOEVFCHewfA5mZbWHIQtrdrQ3aVti9AJWOoyssiy4oNWsmStouwqwXbV6DWY83baLbkTuntG8y7qOHJRVao9DrI8WZjrAA2MFxAga1FYdWbrDcyXktUJSIePNVnM3BbjV4jUx3u1p3HMVtbFHFYE2bTw7dVty/m6uFpG6SUMGX8CqwMLLpZmGptjGihliWm9FRhjGnNEeLWBLEcZWYrVxMJ5I2zlmVqxW7rchSIVaiANUCMj2A5FbsWQI6yt3cs3F9c6q+223yrW2zcZGkSEYoY0KMpMk1AJkCShKIokoUSQyKJJJhgYjAyYzBSpJJqUkUiUmCCZhYpQJCNlSZE0CgETMQyGUSkiWQyaMwiTDAhkixoJRgoiAwkkZETKUSCNCMkNgbBEiYxQpTGkyQIkmMUxpH1uVMIJERiKRGTLGQRJpRBMSRGQMmTENk2SUgaaGmhmYQhgoxTIKIAyCQoICaURpEwSAijx688vH29/OPfcjBdvSD8dYad9skOSl37hMRyfeWsr3Qze3tvk1W4702VjK7sXBveyngJbj2lmVk8a2CkNU95GUKyirme7s093ZhDl4VsnkZdK3Lt0Mvl4GjZb1V3trkRNHrk0HY8QyPHvT6+enem+sqdDXZO4Dy0G9u7G9WjnKu/IaX6gEGPoUnOnq9RunYtVdPdHsvVPfaY55EoCPcQJM7iuwLyVanYLA1TJK7p1VsUeVnlFpEeE6O8QJBbSq+kK0T1OLfNruXenntB14QN4wh5k1wcsVShnhNvO80ekusjO4Ati91k7GtJ70WYhLzvbc4gqXbfsFGcNyjitOPm9gytx4gekWLV4+Bf1LNorQTcutyVgteKq/Yp5GDqPkLs5a37SKoSc7fguisVeTya9kEjqGxtNMq7WyR0NUZQb106AzHS8XlX8AfBZUsOHc9NqS6Bu8e2Sjo94C4CuzzL12xW+lSafDhVgpUN1mU14eWWadpSu9hnh1XRboV7kr4+qaZQXHLq6RK8/QSNJ3Zyts9uJjIJqnsh33eRkfvMRLV1/Atc36wh7aiuhiKZvAFZuPozW+zXMl57GJSAGDyraUfh3BXz5Q4fGMi8myRO/ZXB8DTntq7PASpm3t8tVSppu41nlXptd7nxNkleNSgJeZ932oUtnvPA75pWOpm/S9lXZEspVGthrl5gA50SN9HqtKXW2fcB1Kl193XQgV2wdq+tk1du53pl5m+Mb2ahlPmtixUWQnVXnt4OpfES4PbNtRCGkuJXhVqt3PMfOvDSbAJg5Ou9aUPDfIT0pR75OzWdInTaMvrvxnrNHJ7vPsLcy4UVQsZHp9b5W6veiwk2bft59qG+QYM3OfSrW1bYVoFlv7PpL8+Vxefh7T17nXlh8BQULavASvFTRdQVII6ZLj+vbWfBZcoTKEJxROsxbTWZWAtjPWCn3bc0Dncur0kUMDY3vAzgW+O0pbgvMxLhnkD5SLbp+FS7AbJdersVI13NXUlDvQa02rvJyHt5mdTNupzrXgmZ6P1lX0dMa1nuQ9ISqVKr3el+26boUtXaSohNm9KfUUu25ts5imZRVQqTwGkXCRz7y3YqdymasYQCKWkBLlUajBjTDp32er2bo/vscDyEn8r0l51fsl3EA9DAlftNheVgdCPTMl7J3L1Pq3TrdXSyo8HjQpOY7M6t0o0J3MulYy5opRHjO9fip7fdHQzygyZDos2brt5ux7gTIokcvHQExza5+V72NPJtdNPPLxjPC7o/kMcLSKapqMX24Myr8qbpLMt2Mdag+x4Nq9h5J0OyoeW5VTh2c6Ptnaa6JrFa8x8BuW9s0RYvIvd7bgoFDQvUbPZF24gd67ELJ9b9RoycUjSNz3stL1HxEU9xWyxGuPcArqzYz0oC3mKjgsDSKPg7IfdvZTRbzW17JclhhfC73LKsuyw6N4hrWL2ovSsOPWXYdgHdy54OC/Y8Qzs0TuHMziyr4w1KtRXUz7xWBaKNZQlQAa/FpKgQ3wzPODAtTpHDsUy9IsXbQtxNFiRTiT1TghMl0Y+EHsXSYqfQkrZOxu8Y8vZ2j2TeKPXJ24vOYybrEozRz2EH3cFm83fZ0R7fSF91WdwW3h6BUGOFXV7a2jwx13nqKzfQQgBnPZBBH8LmvsXlXG1DsD9uC1Jy48FNBWb18x5rbleKx9yarl4OjWPHfGrWC6EinqXN7sFKlwQlYbXrhcupyVv0u7Vz2AqwmxbutVTxfru3rFdlOnq31d0lhWOygZVVpMlAHA1SrosIKFtXcY9qmUysumR5NYhpPZSBtutp9soXlP2Iii/DzU9BkxnPRH3J2QDB+H6B/jdC7/O860faBD35Mh16+vmy8SX2Vf50cL7Sz2bpEOp/t3NAbV5eVR78lX7zrUifhQf5/FVPQM2AJKua7SiqOhVwpQ+G6F4S9q3ltIGxV3+mPRQ9yHS8v0rMibM6OjLVb+CpQrbruF5K1oizTW+Xrki7ZXWLzDnWbKi03cqLPY7iiNV2WPGXpTuAS6lXoBq905yvBesiud2+6xcO898WSNDU1AeulsoSEOzeG8iaqF1WkMeV3iR7e8b3L3MGt8eRuZurT6nLkZafUR1dYxerZh3LlhXmKk8enVb09mNlEXKIRcveBnvLunZosTYE/ceML9SwutJ1l0819gpKu7yrQWa7k5T3MzRcA7Ba2egOVm51dJunr3TRg2judRhs2ksIDPOZR9Qg7vSrsoUcesNzqlZ5+2CwWr5uCWlDFycEdQLFK8XWjFlujl9nV06vXK0xl9ncNfYaeO/g6yDMqCPj3Z3vLeGQ3exV6hS72PWeU1eT9CLNaH1lsY1OydNLlpEW3nLw4IAnwmWmPcPb69u0WsyB83Wj2m3eJbWlbovobyFI0OzDkGA1hGvD1M89GTqsntO7Ht8Edyhd0mUbXjWQLJCvQYQ6Tz7dpOEGtNuS5UiwFndoXPLC7zxwXq6suWfIlIGssdYqdpofki6DDSAwftz9A64bWfqycYqbLGNDvJbmZdRjbhwa3Jhrynxs4AfSbW7eGE9W4Pe9cfX3ddAZ1PaFGZZ6ncxzRpIv1PepPeEPjQ7tFy5MQT3t7iU/MMh76QqwD6XbuopMMpVe9ST+BHq1HKRl2/XOF3p8rNOt+C2L5PT7sFSdVqYuuWK3qtzXNrbNL1eUxbBCm9yicPC34o+ovdez0t1epKlYPpSDmYGzwJcJDko0Wxd44bPpdGnU9bPebakXeuVK8losdmaOyceUyXd+6VRUHmV6+MhEjGRXve1dKweXAZmB4WqySllLKQFLLge0n4eefIC4ilzwBGWsu0vc74cfPgVvZp4U4DdG/YKDGDp4aiVBnsxt7Oa9sVLUASn7yMm6FoIXSn4khvavGV1IB7+ZlgUs9WKjtqRaOyx4J+U6U68r2dPldqkgRrr3KudTM7RlHVyva5ZDXqtStWrC8IzFnqNbrnS5aLzDh+EOe0Zp35Yr9symQM11I6hNGb9gsERK7l4ZyniZt+a5mnfDTXhPOu9i16cui79ZyDPIegmEZ5SvDp6mSn1WL84T1NcYwKwGUZL2uSAIZoZ2b4IeTOI2UtFwT3bSzg/uTjpVOuPnp8c01lhcWaH08fHDuL0hOi8d81DjgXX4o59mdvCmM7wxzVmzZdUEEatyRye3ud3t4j2qx21L8u2eCSc3m+GLh7ir3bJi0ZLyQd7bwQFGjeoi1m2PbcCG2/UnWBY6HAr1woVZnZhGUnqfedD7xjoc4X3qBfnfHHvI8Yjyavi8Ex511nmVvg3WH02tqZRRvOqCaVtGuuaDUb8JmBHhadzJ7l4Ua7LnbXdFcj4qGO7uMojygG4FBZ71yzW5dlu+KVqbxrzbUwbX3HrdzxywDRnhzyq5TRmE0s+Hn6ZmV5btDl1Ru5d2NbuPCpSpWLm9BGe687HhzseXhMS7ygNDtylrApw9Wk9w6+dmILxWEjAYCnfSrWsOmU8d+tqxgfi0vWCZBooIG5tQxxjLHzGIpjWT9chp969AndSsdm36ulKI6/OZnimeoE8UqOd6M9iK1eq0UMOi6kgr2+kS7PRVhWIoeHnU291bM68hdvm6OAM83CZqnIwD1Znvd9mzQubxpTQrkKZwE4M7XACNvNXNWL0vaIDuLZWLONpxscnT1nVcrDQeZIzr8OEwXhfI1Ta2rsy+d0Rhc3DNO9OnnOfGzENyMbqFc94Q1vtp9Tr22u5NHt8Z10TvGiQw89k7ciXp4YQp3UPHex13ZjJ2nfJlXquVZzEo2xj0dvEbalK/a+97OefEdy5ZA6us1voPb8PZfZnx0p6eGJrcMjJxb7qveYLdSoqEicMy/E37fbp7sNi67O4oNWsX2RPHxPpstZwJXeniDKsgc4c2tuULJopFGGusvcmVog8E14U4ZA2iTdH9Yl5FoMUzDbN4WVdjRm5kGGsNjdN3fnKR3m1tZNu92isBtynGmwuIaa7ct9XvX7iBTbjb9oFaxBe8KnsayTxzyv5zr4q4sde6ptm86L4xjwrOUg6CasT51dYpiCApXo7O12cy5zVEOnUZXk4shr3dYpv15PS+U9lDMUm7P3jSxccxJB1vZhO5W5YMlcshgUFDLBx0sJ0arewPgmtFpw31yXtkOi34CnUM8uzL3k2k7d457dyXvwE2aenOTPPL42ASnp3lPj9h8L6xp8ZWZM6LBTzdFie89xHpCsTdEPzTZfVB0nEcMd+4+O+RQFOem0K2auzNP3LoKkQGLh49w6W/dtsQZDnZBwzh3vL24pFPXlxOpnabNhWGkR3W8eLqmuvKivs8ys7vQve5d3PdFpMa4N7tlNerexSeWw9MaO6KE3z61zKXA0Rd3J5YerWKu6O1l4LIfwpKOslvadttUDozKzhkl28DpLYQQ6zBpSSvLHU3IrzLAO0tqd4y9rbp8I2QtTJNNXTxiK9urp+6iL6xq9p8OAfeV+ImaeOv66i0DwZpUMRb9qyd7mKkWQil5ZW39Y0ZpA9vCjKHBm4dq7vx9md6be42nc19Z19EreJ/JmW8BFokUdtbjWOL2secg5EVkqz1WxmQ8d4PJYG2aNWzDBEIjPeQG3WX3KvQEVmWTNkVruOvwYndjwUjvt7nHRXPIDU8kt7oQHizqzl24ZgPYjCSpDjAKFLxq5tFejHDKt72i0t1KDALzTeOh1SnVpA+9Vw38pICo9PNZRV0N8svbrfdvaTce1FpJ9KkoQX6kqXoBPb6RVnrPiKC3w14cxKnE69sOT23Xe+t3t5SgOsqBTxQ3CumXyVgycjSJ1/i7kinChIPlMIGY="));
	}

	/// <summary>
	/// AddIndex advances before every read. After Init, the first value used is therefore entry 1,
	/// and entry 0 is reached only after the index wraps.
	/// </summary>
	public void Init()
	{
		this.index = 0;
	}

	private List<float> randomList;
	private int index;

	/// <summary>
	/// Equal bounds return minValue without advancing the index. Otherwise the ints are treated as
	/// floats and the result is truncated by the cast.
	/// </summary>
	public int Random(int minValue, int maxValue)
	{
        if (minValue == maxValue)
        {
            return minValue;
        }
		float value = GetBaseValue(minValue, maxValue);
		return (int)value;
	}

	/// <summary>
	/// Consumes one entry and returns its absolute value.
	/// </summary>
	public float Random()
	{
        this.AddIndex();
		float value = randomList[index];
		return Mathf.Abs(value);
	}

	public float Random(float minValue, float maxValue)
	{
        if (minValue.Equals(maxValue))
        {
            return minValue;
        }
        float value = GetBaseValue(minValue, maxValue);
        return value;
	}

    /// <summary>
    /// Example of the cross-zero rule: min -10, max 5. An entry of -0.3 gives -3 and an entry of
    /// 0.3 gives 1.5. When one bound is zero, the other bound is scaled by the entry's absolute
    /// value.
    /// </summary>
    private float GetBaseValue(float minValue, float maxValue)
    {
        this.AddIndex();
        float value = randomList[index];

        if (maxValue.Equals(0.0f))
        {
            return minValue * Mathf.Abs(value);
        }
        if (minValue.Equals(0.0f))
        {
            return maxValue * Mathf.Abs(value);
        }

        if (minValue < 0.0f && maxValue > 0.0f)
        {
            if (value < 0.0f)
            {
                return minValue * Mathf.Abs(value);
            }
            else
            {
                return maxValue * Mathf.Abs(value);
            }
        }

        value = Mathf.Abs(value);

        // For same-sign ranges, ringValue is the smaller magnitude over the larger. For 2..8 it is
        // 0.25, and for -8..-2 it is also 0.25. Any value at or above it, multiplied by the larger
        // magnitude, stays within the range.
        float ringValue = 0;
        if (minValue > 0.0f && maxValue > 0.0f)
        {
            ringValue = minValue / maxValue;
        }
        if (minValue < 0.0f && maxValue < 0.0f)
        {
            ringValue = maxValue / minValue;
        }
        // Up to ten more entries are consumed, which shifts every later draw. An entry is accepted
        // only if its raw, signed value reaches ringValue. If none does, the midpoint is used:
        // 0.25 + 0.75 * 0.5 = 0.625, which gives 5 for 2..8 and -5 for -8..-2.
        if (value < ringValue)
        {
            // 获取好结果
            bool hasNewValue = false;
            for(int i = 0; i < 10; i++)
            {
                this.AddIndex();
                if (randomList[index] >= ringValue)
                {
                    hasNewValue = true;
                    value = Mathf.Abs(randomList[index]);
                    break;
                }
            }
            if (!hasNewValue)
            {
                value = ringValue + (1 - ringValue) * 0.5f;
            }
        }

        // Positive ranges scale by maxValue and negative ranges by minValue. In both cases that is
        // the bound with the larger magnitude.
        float ret = 0;
        if (minValue > 0.0f)
        {
            ret = value * maxValue;
        }
        if (maxValue < 0.0f)
        {
            ret = value * minValue;
        }
        return ret;
    }

    /// <summary>
    /// Wraps to 0 on reaching Count, so the table is reused in a cycle.
    /// </summary>
    private void AddIndex()
    {
        this.index++;
        if (this.index >= randomList.Count)
        {
            this.index = 0;
        }
    }
}
