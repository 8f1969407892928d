// The page script the components call: the shell's and the billing screen's keys, and the theme.
window.miniKeys = (function () {
    let shell = null, page = null;
    const pageKeys = ['F2', 'F4', 'F9', 'F10', 'Escape'];

    document.addEventListener('keydown', e => {
        if (shell && (e.key === 'F1' || (e.ctrlKey && !e.altKey && e.key.toLowerCase() === 'k'))) {
            e.preventDefault();
            shell.invokeMethodAsync('OnGlobalKey', e.key === 'F1' ? 'F1' : 'Ctrl+K');
        } else if (page && pageKeys.includes(e.key)) {
            e.preventDefault();
            page.invokeMethodAsync('OnShortcut', e.key);
        }
    });

    return {
        // The layout: F1 goes home, Ctrl+K opens or closes the finder.
        shell: ref => { shell = ref; },
        // The billing screen, while it is open.
        attach: ref => { page = ref; },
        detach: () => { page = null; }
    };
})();

window.miniTheme = dark => document.documentElement.classList.toggle('dark', !!dark);
