using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;

namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>
/// Reads and keeps the licence envelope <c>licence.dat</c>. The envelope is a signed text
/// document stored in the clear. It is trusted because of its own signature and the device
/// key it is bound to, not because it is secret. The task clock file is protected with the
/// device secret. It records the latest moment seen and the highest licence sequence, and it
/// stops a back-dated clock or an older envelope from quietly re-enabling a stopped shop.
/// </summary>
public sealed class LicenceService
{
    // How far apart the local clock and the server may disagree before it is treated as odd.
    private static readonly TimeSpan ClockTolerance = TimeSpan.FromHours(24);

    private readonly MiniDatabase _database;
    private readonly IKeyProtector _protector;
    private readonly IDeviceKey _device;
    private readonly FileLog _log;

    private LicencePayload _payload;
    private string _problem;
    private bool _loaded;
    private bool _clockBad;

    // The latest moment seen and the highest licence sequence seen, as kept in the clock file.
    private (DateTime Last, long LicenceSequence) _clock;

    public LicenceService(MiniDatabase database, IKeyProtector protector, IDeviceKey device, FileLog log)
    {
        _database = database;
        _protector = protector;
        _device = device;
        _log = log;
    }

    /// <summary>The envelope document, alongside the database.</summary>
    private string LicencePath => Path.Combine(_database.Folder, "licence.dat");

    private string ClockPath => Path.Combine(_database.Folder, "clock.dat");

    /// <summary>Raised whenever the licence or the moved switch changes, to refresh what is shown.</summary>
    public event Action Changed;

    /// <summary>
    /// The switch recorded when the shop was migrated to GalvoTro Accounting: the dues and
    /// stock were carried over and the shop is run there from now on, so Mini Billing must
    /// neither accept new bills nor go back to being a second place bills are entered.
    ///
    /// It lives in a file rather than in the database on purpose: the database is the thing
    /// most likely to be restored or overwritten, and removing the licence must not undo it.
    /// </summary>
    private string MovedPath => Path.Combine(_database.Folder, "moved-to-accounting");

    /// <summary>True once the shop has been migrated to GalvoTro Accounting.</summary>
    public bool IsMoved => File.Exists(MovedPath);

    public void SetMoved(bool moved)
    {
        // A file only, deliberately not a database table: this has to remain in force when
        // the licence is later removed or runs out, which is the point of it. A paid plan
        // reaching its end must not become a way back to entering new bills here.
        if (moved)
        {
            // Only the file's existence is read by IsMoved. The timestamp inside is not consulted.
            File.WriteAllText(MovedPath, DateTime.UtcNow.ToString("O"));
        }
        else if (File.Exists(MovedPath))
        {
            File.Delete(MovedPath);
        }
        Changed?.Invoke();
    }


    /// <summary>The current moment. Replaceable so the expiry rules can be tested.</summary>
    public Func<DateTime> UtcNow { get; set; } = () => DateTime.UtcNow;

    private void Load()
    {
        // Loaded once per instance. Later changes go through InstallAsync and Remove, which set
        // the fields themselves.
        if (_loaded)
        {
            return;
        }
        _loaded = true;

        _payload = null;
        _problem = null;
        _clock = ReadClock();

        // A missing envelope is not a problem. Status reports NotActivated for it.
        if (!File.Exists(LicencePath))
        {
            return;
        }

        try
        {
            var key = AppEndpoints.LicenceKey
                ?? throw new InvalidOperationException("This build has no licence key.");

            var envelope = JsonSerializer.Deserialize<LicenceEnvelope>(File.ReadAllText(LicencePath), LicenceCodec.Json)
                ?? throw new InvalidOperationException("The licence file is empty.");

            // Opening checks the document against this key and this device.
            // A file carried across from another PC fails here.
            var payload = LicenceCodec.Open(envelope, key, _device);

            // The highest licence sequence seen is kept in the clock file. An envelope
            // offering something lower is an old one being put back and is refused.
            if (payload.Sequence < _clock.LicenceSequence)
            {
                throw new InvalidOperationException("An older licence was put back.");
            }

            _payload = payload;
        }
        catch (Exception ex) when (ex is InvalidOperationException or CryptographicException
            or JsonException or FormatException or IOException or ArgumentException)
        {
            _log.Error("Licence", ex);
            // Any listed failure leaves _payload null with a problem set. Status then reports
            // Invalid rather than NotActivated.
            _problem = "The licence on this PC is not valid. Sign in again to repair it.";
        }
    }

    /// <summary>What the shop is allowed to do right now. Everything is readable in every state.</summary>
    public LicenceStatus Status
    {
        get
        {
            Load();

            if (_problem != null)
            {
                return new LicenceStatus(LicenceState.Invalid, _problem, 0);
            }
            if (_payload is null)
            {
                return new LicenceStatus(LicenceState.NotActivated, "This copy is not activated.", 0);
            }

            var now = UtcNow();
            var p = _payload;
            // The count rounds up, so 1.2 days left shows as 2. After ValidTo it is zero or
            // negative, and the Active branch clamps it at zero.
            var days = (int)Math.Ceiling((p.ValidTo - now).TotalDays);

            // Revocation is checked before the clock and the dates, so a revoked licence is
            // read-only even within its validity.
            if (p.Revoked)
            {
                return new LicenceStatus(LicenceState.ReadOnly,
                    "The subscription for this PC was stopped. You can view, print and back up your data.", 0, p);
            }

            // A clock that looks wildly behind is reported rather than trusted.
            if (_clockBad)
            {
                return new LicenceStatus(LicenceState.ClockProblem,
                    "The computer's date is behind. Correct the date, or connect to the internet and refresh.", 0, p);
            }

            // Inclusive, so the exact ValidTo moment still counts as Active.
            if (now <= p.ValidTo)
            {
                return new LicenceStatus(LicenceState.Active,
                    $"{p.Plan}: valid until {p.ValidTo.ToLocalTime():dd MMM yyyy}.", Math.Max(0, days), p);
            }
            if (now <= p.GraceUntil)
            {
                return new LicenceStatus(LicenceState.Grace,
                    $"Subscription ended. Renew before {p.GraceUntil.ToLocalTime():dd MMM yyyy} to keep billing.",
                    0, p);
            }
            return new LicenceStatus(LicenceState.ReadOnly,
                "Subscription ended. You can view, print and back up your data.", 0, p);
        }
    }

    /// <summary>True when a licence is present and opened correctly.</summary>
    public bool IsUsable => Status.State is not (LicenceState.NotActivated or LicenceState.Invalid);

    /// <summary>
    /// True when the shop can be used for real work: entering, editing and deleting. A shop
    /// whose accounting has been moved to GalvoTro Accounting is never usable here, whatever
    /// the plan status says - running dues here as well would mean reconciling two ledgers.
    /// </summary>
    public bool CanWrite => !IsMoved && Status.State is LicenceState.Active or LicenceState.Grace;

    public void EnsureCanWrite()
    {
        // Checked before the licence, so the message points to GalvoTro Accounting even when the
        // plan has also ended.
        if (IsMoved)
        {
            throw new InvalidOperationException(
                "This shop has moved to GalvoTro Accounting. Enter new bills there.");
        }

        var s = Status;
        if (s.State is not (LicenceState.Active or LicenceState.Grace))
        {
            throw new InvalidOperationException(s.Message);
        }
    }

    /// <summary>
    /// Notes the current moment, refusing to let it run backwards. Called at start-up.
    ///
    /// The clock is stored inside the database as well as in the device-protected file. The
    /// file alone is fragile: copying the folder onto another Windows account loses the
    /// device-protected clock. The database travels with the folder, so both are consulted
    /// and whichever remembers the later point in time wins.
    /// </summary>
    public async Task TouchClockAsync(CancellationToken ct = default)
    {
        Load();
        var now = UtcNow();

        var seen = _clock.Last;
        await using var db = await _database.OpenAsync(ct);

        var stored = await db.AppValues.FindAsync(new object[] { "seen" }, ct);
        // A missing, unparseable or earlier database value leaves the moment from the clock file
        // in place.
        if (stored != null && long.TryParse(stored.Value, out var fromDb)
            && fromDb > seen.Ticks)
        {
            seen = new DateTime(fromDb, DateTimeKind.Utc);
        }

        // The stored moment never runs backwards. It becomes the later of now and the remembered
        // moment.
        var floor = now > seen ? now : seen;
        if (stored == null)
        {
            db.AppValues.Add(new AppValue { Key = "seen", Value = floor.Ticks.ToString() });
        }
        else
        {
            stored.Value = floor.Ticks.ToString();
        }
        await db.SaveChangesAsync(ct);

        // Flagged only when the clock reads more than 24 hours before the latest moment seen: 48
        // hours behind is flagged, 23 hours behind is not, and any amount ahead is not.
        var bad = seen - now > ClockTolerance;
        _clock = (now > seen ? now : seen, _clock.LicenceSequence);
        WriteClock();
        if (bad != _clockBad)
        {
            // Changed is raised only when the flag flips, not on every start-up.
            _clockBad = bad;
            Changed?.Invoke();
        }
    }

    /// <summary>
    /// Installs a licence document downloaded for this PC. It is opened and checked against
    /// this device's key before it is accepted, so a document meant for another PC - by
    /// accident or on purpose - is refused and the old one, if there is one, stays.
    /// </summary>
    public async Task InstallAsync(LicenceEnvelope envelope, CancellationToken ct = default)
    {
        var key = AppEndpoints.LicenceKey
            ?? throw new InvalidOperationException("This build has no licence key, so it cannot be activated.");

        // Checked in full before anything is written.
        var payload = LicenceCodec.Open(envelope, key, _device);

        Load();
        if (payload.Sequence < _clock.LicenceSequence)
        {
            throw new InvalidOperationException("The server sent an older licence.");
        }

        Directory.CreateDirectory(_database.Folder);
        // The envelope is written to a temporary file and then moved over licence.dat. An
        // interrupted write therefore never leaves a half-written envelope that would fail to open
        // at the next start.
        var temp = LicencePath + ".tmp";
        await File.WriteAllTextAsync(temp, JsonSerializer.Serialize(envelope, LicenceCodec.Json), ct);
        File.Move(temp, LicencePath, overwrite: true);

        _payload = payload;
        _problem = null;

        // The current moment is taken as the new "latest moment seen" only when it agrees
        // with the licence's issue time. When the clock is wildly off the shop is flagged instead.
        var now = UtcNow();
        // Duration makes the check symmetric. A clock 30 hours ahead of the issue time is
        // unrecognised, just as one 30 hours behind it is.
        var recognised = (now - payload.IssuedUtc).Duration() < ClockTolerance;

        // The sequence is raised to the new licence's even when the clock is not recognised, so an
        // older envelope is refused from now on. The last moment is kept so that a wrong clock is
        // not recorded as the floor.
        _clock = (recognised ? now : _clock.Last, payload.Sequence);
        _clockBad = !recognised;
        WriteClock();

        if (recognised)
        {
            await using var db = await _database.OpenAsync(ct);
            var stored = await db.AppValues.FindAsync(new object[] { "seen" }, ct);
            // Only an existing "seen" row is updated here. When the row is absent, the next
            // TouchClockAsync adds it.
            if (stored != null)
            {
                stored.Value = now.Ticks.ToString();
                await db.SaveChangesAsync(ct);
            }
        }

        Changed?.Invoke();
    }

    /// <summary>Removes the local copy of the licence.</summary>
    public void Remove()
    {
        if (File.Exists(LicencePath))
        {
            File.Delete(LicencePath);
        }
        // _clock is left as it is, so the highest sequence seen still refuses an older envelope
        // installed after removal.
        _payload = null;
        _problem = null;
        Changed?.Invoke();
    }

    private (DateTime Last, long LicenceSequence) ReadClock()
    {
        try
        {
            if (!File.Exists(ClockPath))
            {
                // With no clock file the floor is the minimum time and sequence 0. Any envelope
                // then passes the sequence check, and the database's "seen" value is the only
                // remaining time floor.
                return (DateTime.MinValue, 0);
            }
            var text = Encoding.ASCII.GetString(_protector.Unprotect(File.ReadAllBytes(ClockPath)));
            var parts = text.Split('|');
            return (new DateTime(long.Parse(parts[0]), DateTimeKind.Utc), long.Parse(parts[1]));
        }
        catch (Exception ex) when (ex is CryptographicException or FormatException
            or IOException or IndexOutOfRangeException)
        {
            _log.Error("Licence", ex);
            return (DateTime.MinValue, 0);
        }
    }

    private void WriteClock()
    {
        Directory.CreateDirectory(_database.Folder);
        // Stored as "ticks|sequence" in ASCII, the layout ReadClock splits on.
        var text = $"{_clock.Last.Ticks}|{_clock.LicenceSequence}";
        File.WriteAllBytes(ClockPath, _protector.Protect(Encoding.ASCII.GetBytes(text)));
    }
}
