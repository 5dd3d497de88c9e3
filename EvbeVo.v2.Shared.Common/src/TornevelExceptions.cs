using System;

namespace EvbeVo.v2.Shared.Common
{
    /// <summary>
    /// Exception afgevangen en doorgegeven door de gebruiker zelf, toegevoegd aan de methodedefinitie van alle read-rep methodes zodat deze snel kan geidentificeerd worden in de log
    /// </summary>
    public class TornevelManualException : Exception
    {
        /// <summary>
        /// The three standard exception constructors, so the type can wrap an inner exception like
        /// any other exception.
        /// </summary>
        public TornevelManualException() { }
        public TornevelManualException(string message) : base(message) { }
        public TornevelManualException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Identificeerbaar fout conditie aangemaakt in de read-repositories, ingedeeld zodat deze exceptions niet automatisch worden gerapporteerd
    /// </summary>
    public class TornevelNonException : Exception
    {
        /// <summary>
        /// Same constructor set as TornevelManualException. The type alone is what tells the two apart
        /// in handling and logging.
        /// </summary>
        public TornevelNonException() { }
        public TornevelNonException(string message) : base(message) { }
        public TornevelNonException(string message, Exception inner) : base(message, inner) { }
    }

    public class TornevelProcessingException : Exception
    {
        /// <summary>
        /// Only the viewmodel constructor fills these three properties. The other constructors
        /// leave Processing at 0 and the strings null.
        /// </summary>
        public long Processing { get; set; }
        public string ViewModel { get; set; }
        public string AlternateKey { get; set; }

        public TornevelProcessingException() { }
        public TornevelProcessingException(string message) : base(message) { }
        public TornevelProcessingException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Exception die afgevangen wordt in BaseViewModel NotifyPropertyChanged met een AlteranteKey.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="viewModel"></param>
        /// <param name="processing"></param>
        public TornevelProcessingException(string message, string viewModel, long processing, long? before = null) 
            : base($"{message} on {viewModel}: {processing} {(before.HasValue ? $"{CalculateChange(before.Value, processing)} increase" : "")}")
        {
            // AlternateKey keeps the bare message without the viewmodel and numbers, so the same
            // condition gives the same key whatever values were measured.
            AlternateKey = message;
            Processing = processing;
            ViewModel = viewModel;
        }

        /// <summary>
        /// Both operands are cast to double, so a previous of 0 yields Infinity or NaN instead of
        /// throwing. Example: previous 200, current 250 gives (250 - 200) / 200 = 0.25, shown as
        /// "25%". A drop from 200 to 150 gives -0.25, shown as "-25%".
        /// </summary>
        static string CalculateChange(long previous, long current) => DoubleToPercentageString((double)(current - previous) / (double)previous);
        /// <summary>
        /// The value is rounded to two decimals before it is scaled, so the percentage is always
        /// whole-numbered. Example: 0.1234 rounds to 0.12 and prints "12%".
        /// </summary>
        static string DoubleToPercentageString(double d) => $"{(Math.Round(d, 2) * 100)}%";
    }
}
