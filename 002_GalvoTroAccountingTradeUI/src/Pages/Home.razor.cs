using GalvoTro.Accounting.Trade.UI.Components;
using Microsoft.AspNetCore.Components;

namespace GalvoTro.Accounting.Trade.UI.Pages;

/// <summary>Front page: grouped tiles for each stage of the trade workflow.</summary>
[Route("/trade")]
public partial class TradeHub;
