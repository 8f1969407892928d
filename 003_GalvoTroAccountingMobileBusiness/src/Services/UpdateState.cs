/*
 * These are the update stages, and None, at zero, is the default.
 */
using System.Net.Http;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services
{
    public enum UpdateState { None, Available, Downloading, Installing, Failed }
}
