// Client functions of the console's pages.

// A Windows sign-in cannot be ended by the site: clear the browser's credentials where it can.
function LogoutNTLM()
{
	try { document.execCommand("ClearAuthenticationCache"); } catch (e) {}
	top.close();
}

// Forms sign-in: the login page signs out on ?end and shows a fresh login form.
function LogoutForms()
{
	top.location.href = "Login.aspx?end=1";
}

// Download button of a message component: an infected attachment is fetched only when confirmed.
function OnDownload(hasVirus, url)
{
	if (hasVirus && !confirm("This message contains a virus. Download the attachment anyway?"))
		return;
	window.location.href = url;
}
