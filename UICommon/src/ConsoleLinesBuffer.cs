/*
 * Keeps console output as one growing text block with a soft line limit. Append adds a line ending
 * in "\r\n" and, once the count has passed one and a half times the limit, first drops about the
 * oldest third of the text at a line break and marks the cut with "...". Change notifications for
 * Buffer are raised only by Clear and by the setter, not by Append.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;

namespace UICommon
{
    public class ConsoleLinesBuffer : INotifyPropertyChanged
    {
        // Data Members
        StringBuilder _consoleBuffer;
        long _consoleLinesCount;

        /// <summary>
        /// A soft limit: with 1000, trimming starts on the Append after the count passes 1500.
        /// </summary>
        long _maxNumberOfLines = 1000;

        public ConsoleLinesBuffer()
        {
            _consoleBuffer = new StringBuilder();
        }
        public ConsoleLinesBuffer(int capacity)
        {
            _maxNumberOfLines = capacity;
            _consoleBuffer = new StringBuilder();
        }

        public void Append(string line)
        {
            if (_consoleLinesCount > _maxNumberOfLines * 1.5)
            {
                var previousBuffer = _consoleBuffer.ToString();
                var newBuffer = new StringBuilder("...");
                // Cut off the first third of the buffer, but make sure to cut on a line boundary
                // (i.e. cut at a new line character)
                var bufferLength = _consoleBuffer.Length;
                var numCharactersToRemove = bufferLength / 3;
                // Moves the cut forward to the next '\n', so no line is split; the kept text
                // starts with that newline, which leaves the "..." marker on a line of its own.
                numCharactersToRemove = previousBuffer.IndexOf('\n', numCharactersToRemove);

                newBuffer.Append(previousBuffer.Substring(numCharactersToRemove));

                // recount the number of lines
                _consoleLinesCount = CountLinesInString(newBuffer.ToString());

                // replace buffer with truncated version
                _consoleBuffer = newBuffer;
            }
            _consoleBuffer.Append(line + "\r\n");
            _consoleLinesCount++;
        }
        public void Clear()
        {
            _consoleBuffer = new StringBuilder("");
            _consoleLinesCount = 0;

            NotifyPropertyChanged("Buffer");
        }

        public StringBuilder Buffer
        {
            get { return _consoleBuffer; }
            set { _consoleBuffer = value; NotifyPropertyChanged("Buffer"); }
        }

        public long MaxNumberOfLines
        {
            get { return _maxNumberOfLines; }
            // A new limit takes effect only on the next Append; nothing is trimmed here.
            set { _maxNumberOfLines = value; }
        }

        /// <summary>
        /// Counts the '\n' characters plus one, so "a\nb" gives 2 and an empty string gives 1.
        /// </summary>
        static long CountLinesInString(string s)
        {
            long lineCount = 1;
            var pos = 0;
            while ((pos = s.IndexOf('\n', pos)) != -1)
            {
                lineCount++;
                pos++;
            }
            return lineCount;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
