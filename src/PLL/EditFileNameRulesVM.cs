/*
 * Builds a CNC program file-name pattern from keys and derives a readable example from it. Add
 * turns each recognised key into a placeholder token and appends any other key as literal text.
 * Two of the placeholders come in two forms, chosen by ReplaceDot. OnCncFileNameChanged turns
 * every placeholder, in either form, into sample text and adds a fixed ending.
 */
namespace ProGen.PLL
{
    public class EditFileNameRulesVM
    {
        private string _cncFileName;
        private string _cncFileNameExample;
        private bool _replaceDot;

        public virtual string CncFileName
        {
            get => this._cncFileName;
            set => this._cncFileName = value;
        }

        public virtual string CncFileNameExample
        {
            get => this._cncFileNameExample;
            set => this._cncFileNameExample = value;
        }

        public virtual bool ReplaceDot
        {
            get => this._replaceDot;
            set => this._replaceDot = value;
        }

        public void Clear()
        {
            // Empty rather than null keeps the Replace calls in OnCncFileNameChanged working.
            CncFileName = string.Empty;
        }

        public void Add(string key)
        {
            string token;
            if (key == EmbeddedStrings.LookupString(1733600685))
            {
                // ReplaceDot is read when the key is added, so changing it later does not rewrite
                // tokens already in the pattern.
                token = ReplaceDot ? EmbeddedStrings.LookupString(1733593683) : EmbeddedStrings.LookupString(1733593718);
            }
            else if (key == EmbeddedStrings.LookupString(1733600642))
            {
                token = ReplaceDot ? EmbeddedStrings.LookupString(1733593694) : EmbeddedStrings.LookupString(1733593669);
            }
            else if (key == EmbeddedStrings.LookupString(1733600657))
            {
                token = EmbeddedStrings.LookupString(1733593637);
            }
            else if (key == EmbeddedStrings.LookupString(1733599850))
            {
                token = EmbeddedStrings.LookupString(1733593656);
            }
            else if (key == EmbeddedStrings.LookupString(1733599863))
            {
                token = EmbeddedStrings.LookupString(1733593606);
            }
            else
            {
                // An unrecognised key is appended as it is: with a pattern of "AB", Add("C") gives
                // "ABC", provided "C" matches none of the keys above.
                token = key;
            }
            CncFileName += token;
        }

        /// <summary>
        /// Nothing in this class calls this; it must run after CncFileName changes, and CncFileName
        /// must not be null, since Replace is called on it.
        /// </summary>
        protected void OnCncFileNameChanged()
        {
            CncFileNameExample = 
                CncFileName.Replace(EmbeddedStrings.LookupString(1733593718), EmbeddedStrings.LookupString(1733599822))
                .Replace(EmbeddedStrings.LookupString(1733593669), EmbeddedStrings.LookupString(1733599834))
                .Replace(EmbeddedStrings.LookupString(1733593683), EmbeddedStrings.LookupString(1733599782))
                .Replace(EmbeddedStrings.LookupString(1733593694), EmbeddedStrings.LookupString(1733599794))
                .Replace(EmbeddedStrings.LookupString(1733593637), EmbeddedStrings.LookupString(1733599806))
                .Replace(EmbeddedStrings.LookupString(1733593656), EmbeddedStrings.LookupString(1733599751))
                .Replace(EmbeddedStrings.LookupString(1733593606), EmbeddedStrings.LookupString(1733599762));
            
            // The ending is added only when text remains, so an empty pattern gives an empty
            // example rather than the ending alone.
            if (!string.IsNullOrEmpty(CncFileNameExample))
            {
                CncFileNameExample += EmbeddedStrings.LookupString(1733599971);
            }
        }
    }
}
