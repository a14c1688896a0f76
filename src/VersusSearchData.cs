/*
 * Search settings: two rating ranges, each with a draw count, used for the PlayFab player request,
 * plus a rating range and content draw count.
 */
using System;

[Serializable]
public class VersusSearchData
{
    public IntRange ratingRange;
    public IntRange firstDrawRange;
    public int firstDrawCount;
    public IntRange secondDrawRange;
    public int secondDrawCount;
    public int contentDrawCount;

    public override string ToString()
    {
        return string.Format("<VersusSearchData RatingRange: {0}, FirstDrawRange: {1}, FirstDrawCount: {2}, SecondDrawRange: {3}, SecondDrawCount: {4}, ContentDrawCount: {5}>", ratingRange, firstDrawRange, firstDrawCount, secondDrawRange, secondDrawCount, contentDrawCount);
    }
}
