/*
 * Saved special offer: store SKU, server start time and duration in hours.
 */
using System;

public class SpecialOfferData
{
    public string Sku;
    public DateTime TimeStarted;
    public int Duration;
}
