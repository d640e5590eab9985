// Client functions the pages register or call on every load, and the look-up lists behind CallAjax and CallList.

// A session without a user goes back to the start page.
function SignOff() {
    window.top.location.href = '/Default.aspx';
}

// Sizes the frame a page is shown in, when it is shown in one.
function height() {
    if (window.frameElement)
        window.frameElement.style.height = document.body.scrollHeight + 'px';
}

// Hooks that a page with its own start-up work defines again after this file.
function PageLoad() {
}

function Page_Load() {
}

// Shows the matches of a look-up list under a text box; picking one fills the box and its _hidden twin
// (CallAjax) or the box alone with the value (CallList).
function CallAjax(box, list, e, arg) {
    showList(box, list, arg, true);
}

function CallList(box, list, e) {
    showList(box, list, '', false);
}

function showList(box, list, arg, twin) {
    var req = new XMLHttpRequest();
    req.open('GET', '/Lookup.ashx?list=' + encodeURIComponent(list) + '&arg=' + encodeURIComponent(arg) + '&q=' + encodeURIComponent(box.value));
    req.onload = function () {
        var old = document.getElementById(box.id + '_list');
        if (old) old.parentNode.removeChild(old);
        var ul = document.createElement('ul');
        ul.id = box.id + '_list';
        req.responseText.split('\n').forEach(function (line) {
            if (!line) return;
            var part = line.split('\t');
            var li = document.createElement('li');
            li.textContent = part[0];
            li.style.cursor = 'pointer';
            li.onclick = function () {
                box.value = twin ? part[0] : part[1];
                var hidden = document.getElementById(box.id + '_hidden');
                if (twin && hidden) hidden.value = part[1];
                ul.parentNode.removeChild(ul);
            };
            ul.appendChild(li);
        });
        box.parentNode.insertBefore(ul, box.nextSibling);
    };
    req.send();
}
