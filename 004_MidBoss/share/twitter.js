window.onload = function () { document.getElementsByName("text")[0].focus(); };
