// The page script the components call: the POS screen's keys and boxes (dpPos), the app's keyboard
// shortcuts (dpShortcuts) and the theme (dpTheme).

// POS: every key the screen handles goes to PosScreen.OnKey(key, ctrl, alt, shift, value), value
// being the text of the box the key was pressed in. What counts as a key follows the mode the
// screen sets: "cart", "payment", "form", "list", "dialog" or "none".
window.dpPos = (function () {
    let ref = null, mode = 'none';
    const always = ['Enter', 'Escape', 'F1', 'F2', 'F3', 'F4', 'F5', 'F6', 'F7', 'F8', 'F9', 'F10', 'F11', 'F12'];
    const lists = ['ArrowUp', 'ArrowDown', 'Delete'];

    function wanted(e) {
        if (always.includes(e.key)) return true;
        if (mode === 'form') return false;
        if (lists.includes(e.key) || (e.key === 'Tab' && mode !== 'cart')) return mode !== 'none';
        if (mode === 'cart') return e.key === 'Insert' || (e.ctrlKey && e.key.toLowerCase() === 'z');
        // The payment sheet picks its mode with a letter, except while a reference is typed.
        return mode === 'payment' && !e.ctrlKey && !e.altKey && /^[cudr]$/i.test(e.key)
            && !(e.target && e.target.id === 'pos-ref');
    }

    function onKey(e) {
        if (!ref || e.isComposing || !wanted(e)) return;
        e.preventDefault();
        const value = e.target && 'value' in e.target ? String(e.target.value ?? '') : '';
        ref.invokeMethodAsync('OnKey', e.key, e.ctrlKey, e.altKey, e.shiftKey, value);
    }

    return {
        init: r => { ref = r; document.addEventListener('keydown', onKey, true); },
        setMode: m => { mode = m || 'none'; },
        focus: (id, select) => {
            const el = document.getElementById(id);
            if (!el) return;
            el.focus();
            if (select && el.select) el.select();
        },
        setValue: (id, v) => { const el = document.getElementById(id); if (el) el.value = v ?? ''; },
        scrollTo: id => { const el = document.getElementById(id); if (el) el.scrollIntoView({ block: 'nearest' }); },
        dispose: () => { document.removeEventListener('keydown', onKey, true); ref = null; mode = 'none'; }
    };
})();

// Shortcuts: chords such as "alt+s" and sequences such as "alt+g d". A key that starts a sequence
// is reported to ShortcutHost.SetPending; a whole chord to ShortcutHost.Run, as are "?" (or F1)
// for the help sheet and "esc".
window.dpShortcuts = (function () {
    let ref = null, chords = [], pending = null, timer = null;

    function step(e) {
        if (['Control', 'Alt', 'Shift', 'Meta'].includes(e.key)) return null;
        const k = e.code && e.code.startsWith('Key') ? e.code.substring(3).toLowerCase()
            : e.code && e.code.startsWith('Digit') ? e.code.substring(5) : e.key.toLowerCase();
        return (e.ctrlKey ? 'ctrl+' : '') + (e.altKey ? 'alt+' : '') + k;
    }

    function setPending(p) {
        pending = p;
        clearTimeout(timer);
        if (p) timer = setTimeout(() => setPending(null), 2000);
        ref.invokeMethodAsync('SetPending', p);
    }

    function onKey(e) {
        if (!ref) return;
        const typing = e.target && (e.target.isContentEditable || /^(INPUT|TEXTAREA|SELECT)$/.test(e.target.tagName));
        if (e.key === 'Escape') {
            if (pending) setPending(null);
            ref.invokeMethodAsync('Run', 'esc');
            return;
        }
        if (e.key === 'F1' || (e.key === '?' && !typing)) {
            e.preventDefault();
            ref.invokeMethodAsync('Run', '?');
            return;
        }
        const s = step(e);
        if (!s) return;
        const chord = pending ? pending + ' ' + s : s;
        if (chords.includes(chord)) {
            e.preventDefault();
            if (pending) setPending(null);
            ref.invokeMethodAsync('Run', chord);
        } else if (!pending && chords.some(c => c.startsWith(chord + ' '))) {
            e.preventDefault();
            setPending(chord);
        } else if (pending) {
            setPending(null);
        }
    }

    return {
        init: (r, list) => {
            ref = r;
            chords = (list || []).map(c => c.toLowerCase());
            document.addEventListener('keydown', onKey);
        },
        dispose: () => { document.removeEventListener('keydown', onKey); clearTimeout(timer); ref = null; pending = null; }
    };
})();

// Theme: "light", "dark" or "system", kept in the page's storage and set on the root element.
window.dpTheme = (function () {
    const key = 'dp.theme';
    function apply(v) {
        const dark = v === 'dark' || (v !== 'light' && matchMedia('(prefers-color-scheme: dark)').matches);
        document.documentElement.classList.toggle('dark', dark);
    }
    apply(localStorage.getItem(key) || 'system');
    return {
        get: () => localStorage.getItem(key) || 'system',
        set: v => { localStorage.setItem(key, v); apply(v); }
    };
})();
