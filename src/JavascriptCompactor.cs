/*
 * Shrinks JavaScript source by dropping comments and most blanks and line breaks, while copying
 * string and pattern literals verbatim. AddFile gathers one or more files into a buffer. Compact
 * makes a single char-by-char pass that appends the result to output, SaveFile writes that output,
 * and Reset empties the buffers between batches. During the pass, lastChar, lastWord, a stack of
 * the words that precede each '(' and lastPopWord let later steps decide whether a blank, newline
 * or '/' matters. Two progress bars are updated on every char: one for the current pass and one
 * offset by the static count of finished passes, while the constructor loads a table of names into
 * htKeywords.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace JavascriptCompactor
{
	public class JavascriptCompactor
	{
		/// <summary>
		/// Char view of input that Compact indexes; it is rebuilt on every Compact call, so it
		/// always matches the text of the current pass.
		/// </summary>
		protected char[]			arrChars;
		/// <summary>
		/// pb1 shows progress through the current pass as 0 to 100, and pb2 adds 100 for each pass
		/// already counted in count, so a third pass a quarter of the way through shows 225.
		/// ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, so pb2's
		/// Maximum has to allow 100 per pass.
		/// </summary>
		protected ProgressBar		pb1;
		protected ProgressBar		pb2;
		/// <summary>
		/// Snapshot of sb taken when Compact starts; AddFile calls made afterwards only affect the
		/// next pass.
		/// </summary>
		protected string			input			= string.Empty;
		/// <summary>
		/// Raw text gathered by AddFile, with every line followed by one '\n', so Compact only
		/// meets that line break and the text ends with one whenever a line was read.
		/// </summary>
		protected StringBuilder		sb				= new StringBuilder();
		/// <summary>
		/// Compacted text. Compact only appends to it, so a second pass without Reset adds its
		/// result after the first.
		/// </summary>
		protected StringBuilder		output			= new StringBuilder();
		/// <summary>
		/// Last significant char seen by Compact, used to decide whether a blank or newline can go.
		/// Blanks, comments and pattern literals leave it unchanged, and quoted strings set it to
		/// their quote char.
		/// </summary>
		protected char				lastChar		= ' ';
		/// <summary>
		/// Identifier being built char by char; it is written once the next char is not a word
		/// char, so a word and the symbol after it come out in order.
		/// </summary>
		protected string			lastWord		= string.Empty;
		/// <summary>
		/// Holds, for each '(' noted, the word written just before it, or an empty string when a
		/// symbol precedes the paren.
		/// </summary>
		protected Stack				stack			= new Stack();
		/// <summary>
		/// Word popped for the latest ')', which is the word before its '('. After "if (x)" it is
		/// "if", which matches header; after "f(a)" it is "f", which does not.
		/// </summary>
		protected string			lastPopWord		= string.Empty;
		protected NameGenerator		ng				= new NameGenerator();
		protected Hashtable			ht				= new Hashtable();
		/// <summary>
		/// Names loaded by the constructor, each stored once as a key with an empty value.
		/// </summary>
		protected Hashtable			htKeywords		= new Hashtable();

		/// <summary>
		/// Number of Compact passes that ran to the end, shared by every instance because it is
		/// static. It shifts pb2 into a new 100-wide band for each pass.
		/// </summary>
		public static	int		count			= 0;
		// The words whose ')' ends a statement header.
		protected const string	header	= @"^((for)|(while)|(if)|(switch)|(with))$";
		

		/// <summary>
		/// Both progress bars are written on every char by Compact, so they must be set before
		/// Compact runs.
		/// </summary>
		public JavascriptCompactor(ProgressBar _pb1, ProgressBar _pb2)
		{
			pb1 = _pb1;
			pb2 = _pb2;

			// Some entries repeat, such as "if", "eval" and "var", and some contain a space or a
			// leading ';'; all are stored exactly as written.
			string [] arrKeywords = new string[]{
				"escape","eval","getClass","GetObject","ScriptEngine","ScriptEngineBuildVersion","ScriptEngineMajorVersion","ScriptEngineMinorVersion","cc_on","if","set",
				"abstract","boolean","break","byte","case","catch","char","class","const","continue","debugger","default","delete","do","double","else","enum","export","extends",
				"false","final","finally","float","for","function","goto","if","implements","import","in","instanceof","int","interface","long","native","new","null","package",
				"private","protected","public","return","short","static","super","switch","synchronized","taint","this","throw","throws","transient","true","try","typeof","undefined",
				"untaint","var","void","volatile","while","with",

				"BackColor","Bold","Copy","CreateBookmark","CreateLink","Cut","Delete","Find","FontName","FontSize","ForeColor","FormatBlock","Indent","InsertButton","InsertFieldset",
				"InsertHorizontalRule","InsertIFrame","InsertImage","InsertInputButton","InsertInputCheckbox","InsertInputFileUpload","InsertInputHidden","InsertInputPassword",
				"InsertInputRadio","InsertInputReset","InsertInputSubmit","InsertInputText","InsertMarquee","InsertOrderedList","InsertParagraph","InsertSelectDropdown",
				"InsertSelectListbox","InsertTextArea","InsertUnorderedList","Italic","JustifyCenter","JustifyLeft","JustifyRight","Outdent","OverWrite","Paste","Refresh",
				"RemoveFormat","SelectAll","UnBookmark","Underline","Unlink","Unselect",

				"ActiveXObject","Array","Attribute","body","Boolean","currentStyle","dataTransfer","Date","Dictionary","document","Drive","Enumerator","event","external","File",
				"FileSystemObject","FileUpload","Folder","form","frame","Function","Global","history","Image","input","isindex","JavaArray","JavaClass","JavaObject","JavaPackage",
				"Layer","link","location","Math","mimeType","MimeType","nameProp","navigator","Number","object","Object","option","Option","Packages","param","Password","Plugin",
				"Radio","RegExp","Regular Expression","runtimeStyle","screen","script","select","Select","selection","String","style","Style","styleSheet","Submit","table","Text",
				"textarea","Textarea","TextNode","TextRange","TextRectangle","TextStream","title","userProfile","var","VBArray","window","xml",
				
				";Collections","all","anchors","applets","areas","attributes","behaviorUrns","bookmarks","boundElements","cells","childNodes","children","controlRange","elements",
				"embeds","filters","forms","frames","images","imports","links","mimeTypes","options","plugins","rows","rules","scripts","styleSheets","tBodies","TextRectangle",
				"activeElements","namespaces","pages","playList","TextRange","timeAll","timeChildren",

				"_alpha","_jscript","_jscript_build","_jscript_version","_mac","_mc680x0","_PowerPC","_win16","_win32","_x86","charset","font-face","import",

				"above","accessKey","action","activeElement","align","aLink","alinkColor","aLinkColor","alt","altHTML","altKey","appCodeName","appMinorVersion","appName",
				"appVersion","arguments","arity","AtEndOfLine","AtEndOfStream","Attributes","autocomplete","AvailableSpace","availHeight","availLeft","availTop",
				"availWidth","background","backgroundAttachment","backgroundColor","backgroundImage","backgroundPosition","backgroundPositionX",
				"backgroundPositionY","backgroundRepeat","balance","behavior","below","bgColor","bgProperties","border","borderBottom","borderBottomColor","borderBottomStyle",
				"borderBottomWidth","borderCollapse","borderColor","borderColorDark","borderColorLight","borderLeft","borderLeftColor","borderLeftStyle",
				"borderLeftWidth","borderRight","borderRightColor","borderRightStyle","borderRightWidth","borderStyle","borderTop","borderTopColor",
				"borderTopStyle","borderTopWidth","borderWidth","bottom","bottomMargin","boundingHeight","boundingLeft","boundingTop","boundingWidth",
				"browserLanguage","bufferDepth","button","callee","caller","cancelBubble","caption","cellIndex","cellPadding","cellSpacing","charset","checked","classes",
				"classid","className","clear","clientHeight","clientInformation","clientLeft","clientTop","clientWidth","clientX","clientY","clip","clipBottom",
				"clipLeft","clipRight","clipTop","closed","code","codeBase","codeType","color","colorDepth","cols","colSpan","Column","compact","CompareMode","complete","constructor",
				"content","cookie","cookieEnabled","coords","Count","cpuClass","crypto","cssText","ctrlKey","current","cursor","data","dataFld","dataFormatAs",
				"dataPageSize","dataSrc","DateCreated","DateLastAccessed","DateLastModified","defaultCharset","defaultChecked","defaultSelected","defaultStatus","defaultValue",
				"defer","description","designMode","dialogArguments","dialogHeight","dialogLeft","dialogTop","dialogWidth","dir","direction","disabled","display","documentElement","domain",
				"Drive","DriveLetter","Drives","DriveType","dropEffect","dynsrc","E","effectAllowed","enabledPlugin","encoding","event","expando","face","fgColor",
				"fileCreatedDate","fileModifiedDate","filenam","Files","fileSize","FileSystem","fileUpdatedDate","filter","firstChild","font","fontFamily",
				"fontSize","fontSmoothingEnabled","fontStyle","fontVariant","fontWeight","form","formName","frame","frameBorder","frameSpacing","FreeSpace","fromElement",
				"global","hash","height","hidden","host","hostname","href","hspace","htmlFor","htmlText","httpEquiv","id","ids","ignoreCase","imeMode","indeterminate",
				"index","Infinity","innerHeight","innerHTML","innerText","innerWidth","isMap","IsReady","IsRootFolder","isTextEdit","Item","java","Key","keyCode",
				"lang","language","lastChild","lastIndex","lastMatch","lastModified","lastParen","layers","layerX","layerY","layoutGrid","layoutGridChar",
				"layoutGridCharSpacing","layoutGridLine","layoutGridMode","layoutGridType","left","leftContext","leftMargin","length","letterSpacing","Line",
				"lineBreak","lineHeight","link","linkColor","listStyle","listStyleImage","listStylePosition","listStyleType","LN10","LN2","locationbar","LOG10E","LOG2E",
				"loop","lowsrc","map","margin","marginBottom","marginHeight","marginLeft","marginRight","marginTop","marginWidth","MAX_VALUE","maxLength",
				"media","menuArguments","menubar","method","Methods","MIN_VALUE","modifiers","multiline","multiple","name","Name","NaN","NEGATIVE_INFINITY","next",
				"nextSibling","nodeName","nodeType","nodeValue","noHref","noResize","noShade","noWrap","object","offscreenBuffering","offsetHeight","offsetLeft",
				"offsetParent","offsetTop","offsetWidth","offsetX","offsetY","onLine","opener","outerHeight","outerHTML","outerText","outerWidth","overflow",
				"overflowX","overflowY","owningElement","padding","paddingBottom","paddingLeft","paddingRight","paddingTop","pageBreakAfter","pageBreakBefore","pageX","pageXOffset","pageY",
				"pageYOffset","palette","parent","parentElement","ParentFolder","parentLayer","parentNode","parentStyleSheet","parentTextEdit","parentWindow","Path",
				"pathname","personalbar","PI","pixelBottom","pixelDepth","pixelHeight","pixelLeft","pixelRight","pixelTop","pixelWidth","platform","pluginspage",
				"port","posBottom","posHeight","position","POSITIVE_INFINITY","posLeft","posRight","posTop","posWidth","previous","previousSibling","propertyName",
				"protocol","prototype","readOnly","readyState","reason","recordNumber","recordset","referrer","rel","repeat","returnValue","rev","right","rightContext",
				"rightMargin","RootFolder","rowIndex","rows","rowSpan","rubyAlign","rubyOverhang","rubyPosition","rules","screenLeft","screenTop","screenX","screenY",
				"scroll","scrollAmount","scrollbars","scrollDelay","scrollHeight","scrolling","scrollLeft","scrollTop","scrollWidth","search","sectionRowIndex",
				"security","selected","selectedIndex","selectorText","self","SerialNumber","shape","ShareName","shiftKey","ShortName","ShortPath","siblingAbove","siblingBelow",
				"size","Size","source","sourceIndex","span","specified","SQRT1_2","SQRT2","src","srcElement","srcFilter","srcUrn","start","status","statusbar",
				"style","styleFloat","SubFolders","suffixes","sun","systemLanguage","tabIndex","tableLayout","tagName","target","text","textAlign","textDecoration",
				"textDecorationBlink","textDecorationLineThrough","textDecorationNone","textDecorationOverline","textDecorationUnderline","textIndent",
				"textJustify","textTransform","tFoot","tHead","title","toElement","toolbar","top","topMargin","TotalSize","trueSpeed","type","Type","uniqueID",
				"units","updateInterval","url","URL","urn","useMap","userAgent","userLanguage","vAlign","value","vcard_name","verticalAlign","visibility","vLink",
				"vlinkColor","volume","VolumeName","vspace","which","whiteSpace","width","wordBreak","wordSpacing","wrap","x","y","zIndex",

				"__IE_ActiveFrame","__IE_BrowseDocument","__IE_ContentDocumentUrl","__IE_ContentSelectionUrl","__IE_DisplayUrl","__IE_FooterString","__IE_HeaderString",
				"__IE_OutlookHeader","__IE_PrinterCmd_DevMode","__IE_PrinterCmd_DevNames","__IE_PrintType","__IE_TemplateUrl","abstract","accumulate","activeDur",
				"activeTime","activeTrack","additive","allLinkedDocuments","allowTransparency","altLeft","attributeName","author","by","calcMode","canHaveHTML",
				"canPause","canSeek","collate","contentDocument","contentEditable","contentOverflow","contentSrc","contentWindow","copies","copyright","ctrlLeft",
				"currentFrame","currentPage","currentPageAvail","dateLong","dateShort","disabled","document","duplex","endSync","fill","footer","frameActive",
				"frameAsShown","frameElement","framesetDocument","from","hasAudio","hasLayout","hasMedia","hasPlayList","hasVisual","header","hideFocus","higher",
				"honorPageBreaks","honorPageRules","htmlFoot","htmlHead","index","isActive","isContentEditable","isDirectMusicInstalled","isDisabled","isMultiLine",
				"isMuted","isOn","isOpen","isPaused","keySplines","keyTimes","layoutFlow","length","lower","marginBottom","marginLeft","marginRight","marginTop","MEDIA",
				"mediaDur","mediaHeight","mediaWidth","mute","name","navigable","nextPage","nextRect","origin","page","pageFrom","pageHeight","pageTo","pageTotal",
				"pageWidth","parentTimeBegin","parentTimeEnd","path","peers","progress","pseudoClass","rating","repeatCount","restart","saveType",
				"scrollbar3dLightColor","scrollbarArrowColor","scrollbarBaseColor","scrollbarDarkShadowColor","scrollbarFaceColor","scrollbarHighlightColor",
				"scrollbarShadowColor","scrollbarTrackColor","segmentDur","segmentTime","selectedPages","selection","selector","shiftLeft","simpleDur","simpleTime","speed",
				"state","stateString","syncMaster","tableOfLinks","tabStop","targetElement","textAlignLast","textFoot","textHead","textKashidaSpace",
				"textUnderlinePosition","timeLong","timeParent","timeShort","title","to","type","typeDetail","unprintableBottom","unprintableLeft",
				"unprintableRight","unprintableTop","url","URLUnencoded","values","viewInheritStyle","viewLink","viewMasterTab","volume","whiteSpace","wordWrap",
				"writingMode","zoom","onabort","onafterprint","onafterupdate","onbeforecopy","onbeforecut","onbeforeeditfocus","onbeforepaste","onbeforeprint",
				"onbeforeunload","onbeforeupdate","onblur","onbounce","oncellchange","onchange","onclick","oncontextmenu","oncopy","oncut","ondataavailable",
				"ondatasetchanged","ondatasetcomplete","ondblclick","ondrag","ondragdrop","ondragend","ondragenter","ondragleave","ondragover","ondragstart",
				"ondrop","onerror","onerrorupdate","onfilterchange","onfinish","onfocus","onhelp","onkeydown","onkeypress","onkeyup","onload","onlosecapture","onmousedown",
				"onmousemove","onmouseout","onmouseover","onmouseup","onmove","onpaste","onpropertychange","onreadystatechange","onreset","onresize","onrowenter",
				"onrowexit","onrowsdelete","onrowsinserted","onscroll","onselect","onselectstart","onstart","onstop","onsubmit","onunload","anchor","clientCaps",
				"download","homePage","httpFolder","saveFavorite","saveHistory","saveSnapshot","userData","onactivate","onbeforedeactivate","onbegin",
				"ondeactivate","onmediaerror","onoutofsync","onreset","onseek","onsyncrestored","ontimeerror",
				
				"abs","acos","add","Add","addBehavior","AddChanel","AddChannel","AddDesktopComponent","addFavorite","AddFavorite","AddFolders","addImport",
				"addReadRequest","addRule","alert","anchor","appendChild","applyElement","asin","assign","atan","atan2","AtEnd","atob",
				"attachEvent","back","big","blink","blur","bold","borderWidths","btoa","BuildPath","captureEvents","ceil","charAt","charCodeAt",
				"clear","clearData","clearInterval","clearRaquest","clearRequest","clearTimeout","click","cloneNode","close","Close","collapse","compareEndPoints",
				"compile","componentFromPoint","confirm","contains","contextual","Copy","CopyFile","CopyFolder","cos","create",
				"createCaption","createControlRange","createDocumentFragment","createElement","CreateFolder","createRange","createStyleSheet","CreateTextFile",
				"createTextNode","createTextRange","createTFoot","createTHead","crypto","Delete","deleteCaption","deleteCell","DeleteFile","DeleteFolder","deleteRow","deleteTFoot","deleteTHead",
				"detachEvent","Dimensions","disableExternalCapture","doReadRequest","doScroll","DriveExists","duplicate","elementFromPoint","empty","enableExternalCapture",
				"escape","eval","exec","execCommand","execScript","Exists","exp","expand","FileExists","find","findText","firstPage","fixed","floor","focus",
				"FolderExists","fontcolor","fontsize","forward","fromCharCode","GetAbsolutePathName","getAdjacentText","getAttribute","GetBaseName","getBookmark",
				"getBoundingClientRect","getClientRects","getData","getDate","getDay","GetDrive","GetDriveName","getElementById","getElementsByTagName","getExpression",
				"GetExtensionName","GetFile","GetFileName","GetFolder","getFullYear","getHours","getItem","getMilliseconds",
				"getMinutes","getMonth","GetParentFolderName","getSeconds","getSelection","GetSpecialFolder","GetTempName","getTime","getTimezoneOffset","getUTCDate",
				"getUTCDay","getUTCFullYear","getUTCHours","getUTCMilliseconds","getUTCMinutes","getUTCMonth","getUTCSeconds","getVarDate","getYear","go","handleEvent",
				"hasChildNodes","home","ImportExportFavorites","indexOf","inRange","insertAdjacentElement","insertAdjacentHTML","insertAdjacentText","insertBefore",
				"insertCell","insertRow","isEqual","isFinite","isNaN","IsSubscribed","italics","item","Items","javaEnabled","join","Keys","lastIndexOf","lastPage","lbound",
				"link","load","log","margins","match","max","min","move","Move","moveAbove","moveBelow","moveBy","moveEnd","MoveFile","moveFirst","MoveFolder",
				"moveNext","moveStart","moveTo","moveToAbsolute","moveToBookmark","moveToElementText","moveToPoint","navigate","NavigateAndFind",
				"naxtPage","nextPage","open","OpenAsTextStream","OpenTextFile","paddings","parentElement","parse","parseFloat","parseInt","pasteHTML","pow","preference",
				"previousPage","print","prompt","queryCommandEnabled","queryCommandIndeterm","queryCommandState","queryCommandSupported","queryCommandValue","random","Read","ReadAll","ReadLine","recalc",
				"refresh","releaseCapture","releaseEvents","reload","remove","Remove","RemoveAll","removeAttribute","removeBehavior","removeChild","removeExpression","removeNode",
				"removeRule","replace","replaceAdjacentText","replaceChild","replaceNode","reset","resizeBy","resizeTo","reverse","round","routeEvent",
				"savePreferences","scroll","scrollBy","scrollIntoView","scrollTo","select","setAttribute","setCapture","setData","setDate","setEndPoint","setExpression","setFullYear",
				"setHomePage","setHotKeys","setHours","setInterval","setMilliseconds","setMinutes","setMonth","setResizable","setSeconds","setTime","setTimeout",
				"setUTCDate","setUTCFullYear","setUTCHours","setUTCMilliseconds","setUTCMinutes","setUTCMonth","setUTCSeconds","setYear","setZOptions","showHelp",
				"showModalDialog","showModelessDialog","showModellesDialog","signText","sin","Skip","SkipLine","small","sort","split","splitText","sqrt","start","stop","strike",
				"sub","submit","substr","substring","sup","swapNode","tags","taintEnabled","tan","test","toArray","toGMTString","toLocaleString","toLowerCase",
				"toString","toUpperCase","toUTCString","ubound","unescape","unwatch","urns","UTC","valueOf","watch","write","Write","WriteBlankLines","WriteLine","writeln",
				
				"concat","join","pop","push","reverse","shift","slice","sort","splice","toSource","toString","unshift",
				
				"activeTimeToParentTime","activeTimeToSegmentTime","add","addPageRule","beginElementAt","createEventObject","createEventObject","createPopup",
				"createRangeCollection","documentTimeToParentTime","doImport","dragDrop","endElementAt","ensurePrintDialogDefaults","fireEvent","hasFocus","hide","item",
				"nextElement","nextTrack","parentTimeToActiveTime","parentTimeToDocumentTime","pauseElement","prevElement","prevTrack","printBlankPage",
				"printNonNative","printNonNativeFrames","printPage","resetElement","resumeElement","seekActiveTime","seekSegmentTime","seekTo","seekToFrame",
				"segmentTimeToActiveTime","segmentTimeToSimpleTime","setActive","show","showPageSetupDialog","showPrintDialog","simpleTimeToSegmentTime","startDoc",
				"stopDoc","updatePageStatus",
				
				"Arguments","AtEndOfLine","AtEndOfStream","BuildVersion","Character","Column","ComputerName","CurrentDirectory","Description","Environment","ExitCode",
				"FullName","HotKey","IconLocation","Interactive","Item","Length","Line","Name","Named","Number","Path","ProcessID","RelativePath","ScriptFullName",
				"ScriptName","Source","SourceText","SpecialFolders","Status","TargetPath","UserDomain","UserName","Unnamed","Version","WindowStyle","WorkingDirectory",
				
				"AddPrinterConnection","AppActivate","Close","ConnectObject","Count","CreateObject","CreateScript","CreateShortCut","DisconnectObject","Echo",
				"EnumNetworkDrives","EnumPrinterConnection","Exec","Execute","Exists","ExpandEnvironmentStrings","GetObject","getResource","LogEvent","MapNetworkDrive",
				"Popup","Quit","Read","ReadAll","ReadLine","RegDelete","RegRead","RegWrite","Remove","RemoveNetworkDrive","RemovePrinterConnection","Run","Save","SendKeys",
				"SetDefaultPrinter","Sign","SignFile","Skip","SkipLine","Sleep","Terminate","Verify","VerifyFile","Write","WriteBlankLines","WriteLine",
				
				"Error","StdIn","StdOut","StdErr","WScript"
				};

			// Hashtable.Add throws ArgumentException for a key already present, so the ContainsKey
			// test lets repeated entries pass and keeps the first. The default comparer is
			// case-sensitive, so "Item" and "item" both become keys.
			for (int i = 0; i < arrKeywords.Length; i++)
				if (htKeywords.ContainsKey(arrKeywords[i]) == false)
					htKeywords.Add(arrKeywords[i],"");
		}

		/// <summary>
		/// ReadLine strips "\r\n", "\r" or "\n" endings, and each line gets a '\n' back, so files
		/// with any line-ending style join the same way. Several calls concatenate files into one
		/// text that a single Compact treats as one script. A missing file lets the reader's
		/// exception propagate.
		/// </summary>
		public void AddFile(string fileName)
		{
			using (StreamReader sr = new StreamReader(fileName))
			{
				string line;

				while ((line = sr.ReadLine()) != null)
					sb.Append(line + "\n");
			}
		}

		/// <summary>
		/// stack, lastPopWord and the static count are not cleared here. They carry over into the
		/// next Compact call.
		/// </summary>
		public void Reset()
		{
			// Empties both builders and resets the char state so the next AddFile and Compact
			// start fresh; arrChars needs no clearing because Compact rebuilds it.
			sb.Remove(0,sb.Length);
			output.Remove(0,output.Length);
			input = string.Empty;
			lastChar = ' ';
			lastWord = string.Empty;
		}

		/// <summary>
		/// Each branch below either consumes a whole token (string, pattern, block comment, blank
		/// run) and continues, or falls through to the tail. The tail writes the char, flushes
		/// lastWord, tracks parentheses and records lastChar. Output is only appended, so call
		/// Reset before compacting a new batch.
		/// </summary>
		public void Compact()
		{
			input = sb.ToString();
			arrChars = input.ToCharArray();
			// Zero for an empty buffer; the loop then does nothing, but count is still
			// incremented.
			long maxLength = arrChars.Length;
			
			pb1.Value	= 0;

			for (int i = 0; i < maxLength; i++)
			{
				// Convert.ToInt32 of a float rounds to nearest; with 200 chars, i = 50 gives 25,
				// and because i stays below maxLength the value never exceeds 100.
				pb1.Value = System.Convert.ToInt32(((float)i / maxLength) * 100);
				pb2.Value = pb1.Value + (count * 100);

				// first see if it's a string
				if ('\'' == arrChars[i])
				{
					// The body is copied untouched up to the closing quote, so blanks and '//'
					// inside the literal survive. With no closing quote, copying runs to the end
					// of the text.
					output.Append(arrChars[i]);
					
					// A backslash is copied with the char it escapes, so "\\" does not escape the quote.
					for (i++;
						i < maxLength && '\'' != arrChars[i];
						i++)
					{
						if ('\\' == arrChars[i] && i < (maxLength - 1))
							output.Append(arrChars[i++]);
						output.Append(arrChars[i]);
					}

					// The closing quote is appended only when the body loop stopped on it rather
					// than at the end.
					if (i < maxLength)
						output.Append(arrChars[i]);

					// A quote as lastChar is not a word char, so a blank after the string
					// disappears, and a newline after it is judged by the next line.
					lastChar = '\'';
					continue;
				}

				// or a string
				if ('"' == arrChars[i])
				{
					output.Append(arrChars[i]);
					
					for (i++;
						i < maxLength && '"' != arrChars[i];
						i++)
					{
						if ('\\' == arrChars[i] && i < (maxLength - 1))
							output.Append(arrChars[i++]);
						output.Append(arrChars[i]);
					}

					if (i < maxLength)
						output.Append(arrChars[i]);

					lastChar = '"';
					continue;
				}

				// see if the char is a regular expression
				if ('/' == arrChars[i] && i < (maxLength - 1) && '/' != arrChars[i+1] && '*' != arrChars[i+1])
				{	
					// A '/' that does not start a comment is division or a pattern literal. The
					// code looks back past spaces, tabs and newlines in the input to the previous
					// char. A letter, digit, '$' or '_' means division (a / b, 10/2). A ')' means
					// division unless the paren closed a for, while, if, switch or with header.
					// Anything else, such as '=', '(' or ',', means a pattern (x = /ab+c/).
					bool isDivision = false;
					int j = i-1;
					for (; j >= 0 && (' ' == arrChars[j] || '\t' == arrChars[j] || '\n' == arrChars[j]); j--);	
					// With only blanks or nothing before the '/', j is clamped to 0, whose char is
					// a blank or the '/' itself, so the slash counts as a pattern.
					if (j < 0)
						j = 0;

					// For "if (x) /a/.test(s)" the char before is ')' and lastPopWord is "if", so
					// a pattern starts. For "y=(a+b) / 2" the '(' followed '=', so lastPopWord is
					// empty and the slash divides.
					if (Regex.IsMatch(arrChars[j].ToString(), @"[0-9a-zA-Z\$_]+"))
						isDivision = true;
					else if (')' == arrChars[j])
						if (Regex.IsMatch(lastPopWord, header))
							isDivision = false;
						else
							isDivision = true;
					else
						isDivision = false;

					// Pattern case. Copy verbatim up to and including the next unescaped '/', or up
					// to a newline.
					if (false == isDivision)
					{
						// An escaped pair is copied together, so /a\/b/g is copied as "/a\/b/" and
						// the flags g are then read as an ordinary word; lastChar is left as it
						// was before the pattern.
						output.Append(arrChars[i]);
						
						for (i++;
							i < maxLength && '\n' != arrChars[i] && '/' != arrChars[i];
							i++)
						{
							if ('\\' == arrChars[i] && i < (maxLength - 1))
								output.Append(arrChars[i++]);
							output.Append(arrChars[i]);
						}

						// Appends whichever char stopped the copy, the closing '/' or the newline,
						// so a newline ending an unclosed pattern stays in output.
						if (i < maxLength)
							output.Append(arrChars[i]);

						continue;
					}
				}

				// A division slash fails both comment tests and is written by the tail. For '//',
				// i moves onto the newline that ends the comment without consuming it. There is no
				// continue, so that newline is handled below as if the comment were absent: "a=f()
				// // x\nb" behaves like "a=f()\nb".
				if (i < (maxLength - 1) && '/' == arrChars[i] && '/' == arrChars[i+1])
				{
					for (i += 2; i < maxLength && '\n' != arrChars[i]; i++);
					
					// When the comment runs to the end, i equals maxLength and continue ends the
					// loop before arrChars[i] is read.
					if (i == maxLength)
						continue;
				}

				// remove comments (multiline)
				if (i < (maxLength - 1) && '/' == arrChars[i] && '*' == arrChars[i+1])
				{
					// Stops on a '*' whose next char is '/', or on a '*' that is the last char.
					// The i++ below steps onto the '/', and the loop's own i++ moves past it; an
					// unclosed comment swallows the rest of the text.
					for (i += 2; i < maxLength && ('*' != arrChars[i] || (i < (maxLength - 1) && '/' != arrChars[i+1])); i++);
					
					if (i < maxLength)
						i++;

					output.Append(" ");
					continue;
				}

				// remove some line feeds
				if ('\n' == arrChars[i])
				{
					// lastChar is only set to a space at construction and Reset, because blanks
					// continue before lastChar is set. Newlines before the first significant char are
					// therefore dropped.
					if (' ' == lastChar)
						continue;
					// This test also keeps arrChars[i + 1], read below, inside the array.
					if (i == (maxLength - 1))//if it's the last char
						continue;
					// After an operator, an opening bracket, a comma, a semicolon, a colon or the ')'
					// of a for, while, if, switch or with header, the statement clearly continues, so
					// the newline is dropped.
					if (Regex.IsMatch(lastChar.ToString(), @"[\+\-/=\?(|&;,:\n{\[]") || (')' == lastChar && Regex.IsMatch(lastPopWord, header)))
						continue;

					// c becomes the first char of the next line after its indentation, and it
					// decides the cases that follow.
					int j = i + 1;
					char c = arrChars[j];
					
					// When the blanks lead into a comment, j moves past it, but c still holds the
					// '/' that opened it. The loop then ends, and that '/' is what gets tested
					// below.
					while (j < maxLength && (' ' == c || '\t' == c))
					{
						j++;
						if (j >= maxLength)
							break;
						c = arrChars[j];
					
						// remove comments (single line)
						if (j < (maxLength - 1) && '/' == arrChars[j] && '/' == arrChars[j+1])
						{
							for (j += 2; j < maxLength && '\n' != arrChars[j]; j++);
					
							if (j == maxLength)
								continue;
						}

						// remove comments (multiline)
						if (j < (maxLength - 1) && '/' == arrChars[j] && '*' == arrChars[j+1])
						{
							for (j += 2; j < maxLength && ('*' != arrChars[j] || (j < (maxLength - 1) && '/' != arrChars[j+1])); j++);
					
							if (j < maxLength)
								j++;
						}
					}

					// Drops the newline when the next line starts with ')', '&', '|', '{', '}',
					// '*' or a newline, or with a char in the range '+' to '=' formed by the
					// unescaped '-': + , - . / the digits : ; < and =. So "a\n  .b" becomes "a.b",
					// and a newline followed by an empty line goes.
					if (Regex.IsMatch(c.ToString(), @"[\)&|{}\+-=\*\n]"))
						continue;

					// Two words split only by the line break get one space instead, so "b\nc"
					// becomes "b c" rather than the single name "bc"; lastChar stays the last char
					// of the first word.
					if (Regex.IsMatch(lastChar.ToString(), @"[\w$]") && Regex.IsMatch(c.ToString(), @"[\w$]"))
					{
						output.Append(" ");
						continue;
					}

					// Read the first word of the next line into nextWord, after its indentation, to
					// test for else.
					j = i + 1;
					string nextWord = string.Empty;
					
					while (j < maxLength && (arrChars[j] == ' ' || arrChars[j] == '\t'))  
						j++;
					while (j < maxLength && Regex.IsMatch(arrChars[j].ToString(), @"[\w]"))
						nextWord += arrChars[j++];	
					
					// A newline after '}' becomes ';' unless an else, catch, finally or while follows.
					// "}\nfoo" becomes "};foo", while "}\nelse" becomes "}else".
					if (nextWord != "else" && ('}' != lastChar || (nextWord != "catch" && nextWord != "finally" && nextWord != "while")))
					{
						// When lastChar is not '}' and nextWord is not "else", neither branch
						// continues, so the newline falls through to the tail and is written as
						// '\n'; "a=f()\nb" keeps its newline.
						if ('}' == lastChar)
						{	
							output.Append(";");
							continue;
						}
					}
					else 
					{ 
						// Reached for a following else, or for catch, finally or while after '}';
						// the two lines join directly, so "}\ncatch" becomes "}catch".
						continue;
					}
				}

				// A run of blanks becomes one space only between two word chars ("var  x" gives
				// "var x") and vanishes next to a symbol ("a = b" gives "a=b"). If the run reaches
				// the end, i becomes maxLength - 1 after the step back and the loop then stops.
				if (' ' == arrChars[i] || '\t' == arrChars[i])
				{
					for (; i < maxLength && (' ' == arrChars[i] || '\t' == arrChars[i]); i++);
						
					if (Regex.IsMatch(lastChar.ToString(), @"[\w$]") && i < maxLength && Regex.IsMatch(arrChars[i].ToString(), @"[\w$]"))
						output.Append(" ");
						
					i--;//revert last i++
					continue;
				}

				// Word chars (\w or '$') wait in lastWord; any other char reaching here, including
				// a division '/' and a kept newline, is written at once. In .NET, \w also matches
				// non-ASCII letters and digits.
				if (Regex.IsMatch(arrChars[i].ToString(), @"[\w$]"))
					lastWord += arrChars[i];
				else
					output.Append(arrChars[i]);

				// Runs for every char whose successor is not a word char. It flushes lastWord and
				// looks for a paren after any blanks, so "if (" pushes "if" and "=(" pushes an
				// empty string. The last char of the text never runs this, but AddFile makes that
				// char a '\n', so no word is left unwritten.
				if (i < maxLength-1 && !Regex.IsMatch(arrChars[i+1].ToString(), @"[\w$]"))
				{					
					// Blanks before the paren are skipped, so "if (a)" is noted like "if(a)".
					int n = i + 1;
					for (; n < (maxLength - 1) && (' ' == arrChars[n] || '\t' == arrChars[n]); n++);
					char c = arrChars[n];
					// Pushing on every '(' and popping on every ')' keeps the stack in step with
					// nesting. Stack.Pop returns an empty string if there are more ')'
					// than '('.
					if ('(' == c)
						stack.Push(lastWord);
					// The ')' is matched while handling the char before it, so lastPopWord is
					// already set when the ')' and the newline or '/' after it are examined.
					if (')' == c)
						lastPopWord = stack.Pop().ToString();

					output.Append(lastWord);
					lastWord = "";
				}

				// Every char reaching the tail becomes lastChar, word chars and kept newlines
				// included. A kept newline makes lastChar '\n', which the continuation test treats
				// as a reason to drop the next newline, so a run of newlines leaves at most one.
				lastChar = arrChars[i];
			}

			// Incremented only when the pass completes, moving pb2 to its next band; an exception
			// thrown mid-pass leaves it unchanged.
			count++;
		}

		public void SaveFile(string fileName)
		{
			// File.CreateText creates or overwrites the file as UTF-8.
			StreamWriter sw = System.IO.File.CreateText(fileName);
			// WriteLine takes the StringBuilder as an object and writes its ToString() plus a line
			// terminator, so the file ends with one even though Compact drops the final newline.
			sw.WriteLine(output);
			// Close flushes the buffered text. output is kept, so saving again writes the same
			// text.
			sw.Close();
		}
	}
}
