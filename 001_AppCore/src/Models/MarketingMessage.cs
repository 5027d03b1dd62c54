/*
 * Plain data holder for a marketing message; either end of its display window may be null.
 */
using System;

namespace App.Core.Models;

public class MarketingMessage
{
    public string Url { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public long Id { get; set; }
    public DateTime? DisplayFrom { get; set; }
    public DateTime? DisplayTo { get; set; }
}
