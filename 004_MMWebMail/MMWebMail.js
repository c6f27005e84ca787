// Client functions of the quarantine site's pages.

// A Windows sign-in cannot be ended by the site: clear the browser's credentials where it can.
function LogoutNTLM()
{
	try { document.execCommand("ClearAuthenticationCache"); } catch (e) {}
	window.close();
}

// Blocked mail: asks before acting on the checked messages; none checked does nothing.
function CheckSelection(oneText, manyText)
{
	var count = 0;
	var inputs = document.getElementsByTagName("input");
	for (var i = 0; i < inputs.length; i++)
		if (inputs[i].type == "checkbox" && inputs[i].id.indexOf("selectCheckBox") != -1 && inputs[i].checked)
			count++;
	if (count == 0)
	{
		alert("Please select a message.");
		return false;
	}
	return confirm(count == 1 ? oneText : manyText);
}

// The selected entries of the page's list box.
function SelectedOptions()
{
	var selected = [];
	var lists = document.getElementsByTagName("select");
	for (var i = 0; i < lists.length; i++)
		if (lists[i].multiple)
			for (var j = 0; j < lists[i].options.length; j++)
				if (lists[i].options[j].selected)
					selected.push(lists[i].options[j]);
	return selected;
}

function CheckForOneSelected()
{
	if (SelectedOptions().length != 1)
	{
		alert("Please select 1 item.");
		return false;
	}
	return true;
}

// The primary address (listed with a "True_" value) cannot be removed.
function OnRemove()
{
	var selected = SelectedOptions();
	if (selected.length == 0)
	{
		alert("Please select an item.");
		return false;
	}
	for (var i = 0; i < selected.length; i++)
		if (selected[i].value.indexOf("True_") == 0)
		{
			alert("Your primary address cannot be removed.");
			return false;
		}
	return confirm("Remove the selected items?");
}

// An address the page's validator refuses is not posted; one already on the other list (the page's
// blocklist or allowlist array) is added only if confirmed.
function OnAdd()
{
	if (typeof(Page_ClientValidate) == "function" && !Page_ClientValidate())
		return false;
	var address = document.getElementById("addressTextBox").value.toLowerCase();
	var other = typeof(blocklist) != "undefined" ? blocklist : allowlist;
	var name = typeof(blocklist) != "undefined" ? "Blocked Senders" : "Safe Senders";
	for (var i = 0; i < other.length; i++)
		if (other[i].toLowerCase() == address)
			return confirm(other[i] + " is on your " + name + " list. Add it here as well?");
	return true;
}
