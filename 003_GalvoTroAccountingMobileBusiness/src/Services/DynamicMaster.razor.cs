/*
 * Declares the kinds of input a field can be: plain and multiline text, numbers, money, integers,
 * dates, toggles, select, lookup, email and phone.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.Accounting;
using GalvoTro.Accounting.Model.DTOs.Banking;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services
{
    public enum FieldType
    {
        Text,
        Multiline,
        Number,
        Money,
        Int,
        Date,
        Toggle,
        Select,
        Lookup,
        Email,
        Phone
    }
}
