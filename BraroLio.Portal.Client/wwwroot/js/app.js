// Functions the portal calls through IJSRuntime.

// Adds inline style rules to the elements matching `selector` inside the element with id `id`.
// `style` is a rule object written as text, e.g. "{ 'display': 'none' }".
window.elementAddClass = (id, selector, style) => {
    const root = document.getElementById(id);
    if (!root) return;
    const rules = typeof style === "string" ? JSON.parse(style.replace(/'/g, '"')) : style;
    root.querySelectorAll(selector).forEach(el => Object.assign(el.style, rules));
};

// Clicks the element matching `selector` inside the element with id `id` (a Plotly mode-bar button).
window.triggerElement = (id, selector) => {
    const root = document.getElementById(id);
    const el = root && root.querySelector(selector);
    if (el) el.dispatchEvent(new MouseEvent("click", { bubbles: true, cancelable: true }));
};

// Saves a .NET stream (DotNetStreamReference) as a file named `fileName`.
window.downloadFileFromStream = async (fileName, streamRef, contentType) => {
    const buffer = await streamRef.arrayBuffer();
    const blob = new Blob([buffer], contentType ? { type: contentType } : {});
    const url = URL.createObjectURL(blob);
    const anchor = document.createElement("a");
    anchor.href = url;
    anchor.download = fileName ?? "";
    document.body.appendChild(anchor);
    anchor.click();
    anchor.remove();
    URL.revokeObjectURL(url);
};

// Formats the code blocks marked language-json: the payload is indented and its keys, strings,
// numbers and literals get their own colours.
window.highlightCodeBlock = () => {
    const escape = s => s.replace(/&/g, "&amp;").replace(/</g, "&lt;").replace(/>/g, "&gt;");
    document.querySelectorAll("code.language-json").forEach(block => {
        let text = block.textContent;
        // Before the data arrives the block is empty: left to Blazor, which fills it later.
        if (!text.trim()) return;
        try { text = JSON.stringify(JSON.parse(text), null, 2); } catch { /* not JSON: keep as is */ }
        block.innerHTML = escape(text).replace(
            /("(\\u[a-fA-F0-9]{4}|\\[^u]|[^\\"])*"(\s*:)?|\b(true|false|null)\b|-?\d+(\.\d+)?([eE][+-]?\d+)?)/g,
            m => {
                let cls = "json-number";
                if (m.startsWith('"')) cls = m.trimEnd().endsWith(":") ? "json-key" : "json-string";
                else if (/true|false|null/.test(m)) cls = "json-literal";
                return `<span class="${cls}">${m}</span>`;
            });
    });
};

// Shows a PDF stream in the iframe with id pdfIframe; without the toolbar the viewer hides it.
window.displayPdfInIframe = async (streamRef, showToolBar) => {
    // Read first: the viewer asks as it swaps its skeleton for the frame, which is rendered meanwhile.
    const buffer = await streamRef.arrayBuffer();
    const frame = document.getElementById("pdfIframe");
    if (!frame) return;
    const url = URL.createObjectURL(new Blob([buffer], { type: "application/pdf" }));
    frame.src = showToolBar ? url : url + "#toolbar=0";
};

// Opens the browser's print dialog for the current page (elements with class no-print are hidden).
window.printInvoke = () => window.print();

// Shows `address` inside the element with id `mapId`, with a link that opens it in OpenStreetMap.
window.ShowMap = (mapId, address) => {
    const el = document.getElementById(mapId);
    if (!el) return;
    el.innerHTML = "";
    if (!address) return;
    const link = document.createElement("a");
    link.href = "https://www.openstreetmap.org/search?query=" + encodeURIComponent(address);
    link.target = "_blank";
    link.rel = "noopener";
    link.textContent = address;
    el.appendChild(link);
};
