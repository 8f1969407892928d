namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// The route the app navigates to after it starts up.
/// </summary>
public enum StartupRoute
{
    /// <summary>Go to the login page.</summary>
    Login,
    /// <summary>Go to the company selection page.</summary>
    SelectCompany,
    /// <summary>The same page under the name the auth service gives it.</summary>
    CompanyPicker = SelectCompany,
    /// <summary>Go to the dashboard.</summary>
    Dashboard,
}
