/*
 * Compares two texts line by line and returns aligned rows for a side-by-side view. Diff splits
 * both texts with SplitLines and can drop blank lines. It hashes the normalized right lines into
 * sorted equal-hash runs, and for each left line with a match it chains right lines through
 * AddCandidate into a longest common subsequence. Matched pairs are checked against the real
 * normalized text, the gaps are filled by AddUnmatched, and skipped blank lines come back as
 * filler rows. Normalize decides what counts as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal static class LineDiff {
    /// <summary>
    /// Characters next to which CollapseWhiteSpace drops a whitespace run entirely instead of
    /// keeping one space.
    /// </summary>
    private static readonly DictionarySet<char> Punctuation = new DictionarySet<char>( "!£$%^&*()_+-=':;@~#/?.>,<{}[]" );

    internal static string Normalize( string text,
                                      bool ignoreWhiteSpace,
                                      bool caseSensitive ) {
        // Returns the input untouched when neither option applies; otherwise whitespace is
        // collapsed before lowercasing, and ToLower uses the current culture.
        if ( !ignoreWhiteSpace && caseSensitive ) {
            return text;
        }

        if ( ignoreWhiteSpace ) {
            text = CollapseWhiteSpace( text );
        }

        if ( !caseSensitive ) {
            text = text.ToLower();
        }

        return text;
    }

    /// <summary>
    /// Removes leading and trailing whitespace and turns each inner run of spaces, tabs, CR and LF
    /// into one space. The run is dropped altogether when the character before or after it is in
    /// Punctuation, so "a  b ( c )" becomes "a b(c)".
    /// </summary>
    private static string CollapseWhiteSpace( string source ) {
        var text = new StringBuilder( source.Length );
        for ( int i = 0; i < source.Length; i++ ) {
            char c = source[i];
            if ( c == ' ' || c == '\r' || c == '\n' || c == '\t' ) {
                int previous;
                // previous keeps the index just before the run, while the empty loop advances i to
                // the first non-whitespace character or to the end.
                for ( previous = i - 1;
                      i < source.Length && ( source[i] == ' ' || source[i] == '\r' || source[i] == '\n' || source[i] == '\t' );
                      i++ ) {
                }

                // text.Length != 0 drops leading runs and i < source.Length drops trailing ones.
                if ( text.Length != 0 && i < source.Length && !Punctuation.Contains( source[i] ) && ( previous == -1 || !Punctuation.Contains( source[previous] ) ) ) {
                    text.Append( ' ' );
                }

                // c now holds the character after the run; the outer loop's i++ then moves past
                // it, so it is appended exactly once.
                if ( i < source.Length ) {
                    c = source[i];
                }
            }

            if ( i < source.Length ) {
                text.Append( c );
            }
        }

        return text.ToString();
    }

    public static List<ComparisonString2> Diff( string left,
                                                string right,
                                                bool ignoreWhiteSpace,
                                                bool caseSensitive ) {
        return Diff( left, right, ignoreWhiteSpace, caseSensitive, false );
    }

    public static List<ComparisonString2> Diff( string left,
                                                string right,
                                                bool ignoreWhiteSpace,
                                                bool caseSensitive,
                                                bool includeLineEndings ) {
        // A null text counts as having no lines.
        string[] leftLines = left != null ? SplitLines( left, includeLineEndings ) : new string[] { };
        string[] rightLines = right != null ? SplitLines( right, includeLineEndings ) : new string[] { };
        IList<int> leftIndexList = new List<int>();
        IList<int> rightIndexList = new List<int>();
        int i;
        // leftIndexes and rightIndexes map a 0-based position among considered lines to the
        // original line index. With ignoreWhiteSpace, lines that are empty after Trim are left out
        // and return later as filler rows.
        for ( i = 0; i < leftLines.Length; i++ ) {
            if ( !ignoreWhiteSpace || leftLines[i].Trim().Length != 0 ) {
                leftIndexList.Add( i );
            }
        }

        int j;
        for ( j = 0; j < rightLines.Length; j++ ) {
            if ( !ignoreWhiteSpace || rightLines[j].Trim().Length != 0 ) {
                rightIndexList.Add( j );
            }
        }

        int[] leftIndexes = new int[leftIndexList.Count];
        int[] rightIndexes = new int[rightIndexList.Count];
        leftIndexList.CopyTo( leftIndexes, 0 );
        rightIndexList.CopyTo( rightIndexes, 0 );
        int leftCount = leftIndexes.Length;
        int rightCount = rightIndexes.Length;
        List<ComparisonString2> result = new List<ComparisonString2>();
        // hashes and the other working arrays are 1-based; slot 0 is null or a sentinel, which is
        // why Sort and BinarySearch start at index 1.
        LineHash[] hashes = new LineHash[rightCount + 1];
        int h;
        for ( h = 1; h <= rightCount; h++ ) {
            hashes[h] = new LineHash( h, Normalize( rightLines[rightIndexes[h - 1]], ignoreWhiteSpace, caseSensitive ).GetHashCode() );
        }

        Array.Sort<LineHash>( hashes, 1, hashes.Length - 1 );
        LineBoundary[] boundaries = new LineBoundary[rightCount + 1];
        int b;
        // boundaries[b] gives the right line number of the b-th sorted entry, and IsLast marks the
        // end of its equal-hash run; in the example above the flags are false, true, true.
        for ( b = 1; b <= rightCount; b++ ) {
            boundaries[b] = new LineBoundary( hashes[b].LineNumber,
                                              b == rightCount || hashes[b + 1].HashCode != hashes[b].HashCode );
        }

        // A sentinel whose IsLast lets sorted position 1 count as the start of a run.
        boundaries[0] = new LineBoundary( 0, true );
        int[] matches = new int[leftCount + 1];
        int k;
        // matches[k] becomes the sorted position of the first right line whose hash equals left
        // line k's hash, or 0 when there is none. LineHashComparer ignores line numbers, so the
        // search may land anywhere inside the run.
        for ( k = 1; k <= leftCount; k++ ) {
            int hashCode = Normalize( leftLines[leftIndexes[k - 1]], ignoreWhiteSpace, caseSensitive ).GetHashCode();
            int found = Array.BinarySearch<LineHash>( hashes,
                                                      1,
                                                      hashes.Length - 1,
                                                      new LineHash( -1, hashCode ),
                                                      new LineHashComparer() );
            matches[k] = 0;
            // BinarySearch over a range starting at 1 returns an index of at least 1 on a hit and
            // a negative value on a miss, so found > 0 means a hit.
            if ( found > 0 ) {
                // When the previous entry ends a run, found is already the first entry of its own
                // run.
                if ( boundaries[found - 1].IsLast ) {
                    matches[k] = found;
                }
                else {
                    int start;
                    // Walks back to just before the run, then forward to its first entry; start >
                    // 0 keeps the walk off the null slot 0.
                    for ( start = found;
                          start > 0 && hashes[start].HashCode == hashCode;
                          start-- ) {
                    }

                    start++;
                    while ( start <= hashes.Length && hashes[start].HashCode == hashCode ) {
                        if ( boundaries[start - 1].IsLast ) {
                            matches[k] = start;
                            break;
                        }

                        start++;
                    }
                }
            }
        }

        // links holds the current best chain ends: links[s] ends a common subsequence of length s
        // at the smallest right line reached so far, so Column rises with s. links[0] is a zero
        // sentinel and links[1] starts as a fence past both texts. A chain cannot be longer than
        // the shorter text, so Min plus 2 slots are enough.
        DiffLink[] links = new DiffLink[Math.Min( leftCount, rightCount ) + 2];
        links[0] = new DiffLink( 0, 0, null );
        links[1] = new DiffLink( leftCount + 1,
                                 rightCount + 1,
                                 null );
        int linkCount = 0;
        int l;
        // Left lines are fed in ascending order, and each one tries every right line of its hash
        // run.
        for ( l = 1; l <= leftCount; l++ ) {
            if ( matches[l] != 0 ) {
                AddCandidate( links, ref linkCount, l, boundaries, matches[l] );
            }
        }

        int[] pairs = new int[leftCount + 1];
        // links[linkCount] ends a longest chain; following Previous down to the sentinel fills
        // pairs[row] with the matched right position and leaves 0 for unmatched left lines.
        DiffLink link = links[linkCount];
        while ( link != null ) {
            pairs[link.Row] = link.Column;
            link = link.Previous;
        }

        int m;
        // Equal hashes do not prove equal text, so each pair is compared by normalized string and
        // dropped on a mismatch.
        for ( m = 1; m <= leftCount; m++ ) {
            if ( pairs[m] != 0 && Normalize( leftLines[leftIndexes[m - 1]],
                                             ignoreWhiteSpace,
                                             caseSensitive ) != Normalize( rightLines[rightIndexes[pairs[m] - 1]],
                                                                           ignoreWhiteSpace,
                                                                           caseSensitive ) ) {
                pairs[m] = 0;
            }
        }

        int rightNext = 1;
        int leftNext = 1;
        IList<int> leftPositions = new List<int>();
        IList<int> rightPositions = new List<int>();
        int n;
        // Before each matched pair, AddUnmatched emits the lines between it and the previous pair.
        // leftPositions and rightPositions are parallel lists of 0-based positions, with -1
        // marking a side that has no line in that row.
        for ( n = 1; n <= leftCount; n++ ) {
            if ( pairs[n] != 0 ) {
                AddUnmatched( leftNext,
                              n - 1,
                              rightNext,
                              pairs[n] - 1,
                              leftPositions,
                              rightPositions );
                leftPositions.Add( n - 1 );
                rightPositions.Add( pairs[n] - 1 );
                leftNext = n + 1;
                rightNext = pairs[n] + 1;
            }
        }

        // Emits whatever follows the last matched pair on either side.
        AddUnmatched( leftNext,
                      leftCount,
                      rightNext,
                      rightCount,
                      leftPositions,
                      rightPositions );
        int leftGap;
        int rightGap;
        int p;
        // Each row is preceded by filler rows for the blank lines skipped just before it, using
        // the larger of the two gaps. For example, left lines "a", "", "b" with ignoreWhiteSpace
        // give leftIndexes 0 and 2, so at position 1 leftGap is 2 - 0 - 1 = 1. Positions 0 and -1
        // get no gap, so blank lines before the first considered line add no rows.
        for ( p = 0; p < leftPositions.Count; p++ ) {
            int leftPosition = leftPositions[p];
            int rightPosition = rightPositions[p];
            leftGap = 0;
            rightGap = 0;
            if ( leftPosition > 0 ) {
                leftGap = leftIndexes[leftPosition] - leftIndexes[leftPosition - 1] - 1;
            }

            if ( rightPosition > 0 ) {
                rightGap = rightIndexes[rightPosition] - rightIndexes[rightPosition - 1] - 1;
            }

            for ( int g = 0; g < leftGap || g < rightGap; g++ ) {
                // A side with no considered lines at all gets null instead of an empty string in
                // filler rows.
                if ( rightIndexes.Length == 0 ) {
                    result.Add( new ComparisonString2( "",
                                                       null ) );
                }
                else if ( leftIndexes.Length == 0 ) {
                    result.Add( new ComparisonString2( null,
                                                       "" ) );
                }
                else {
                    result.Add( new ComparisonString2( "",
                                                       "" ) );
                }
            }

            // Rows with lines on both sides, matched or not, go through the normalizing
            // constructor, so an unmatched pair is marked Different.
            if ( leftPosition >= 0 && rightPosition >= 0 ) {
                result.Add( new ComparisonString2( leftLines[leftIndexes[leftPosition]],
                                                   rightLines[rightIndexes[rightPosition]],
                                                   ignoreWhiteSpace,
                                                   caseSensitive ) );
            }

            if ( leftPosition < 0 ) {
                result.Add( new ComparisonString2( null,
                                                   rightLines[rightIndexes[rightPosition]] ) );
            }

            if ( rightPosition < 0 ) {
                result.Add( new ComparisonString2( leftLines[leftIndexes[leftPosition]],
                                                   null ) );
            }
        }

        // Adds filler rows for blank lines after the last considered line of each side, again
        // taking the larger count.
        leftGap = 0;
        rightGap = 0;
        if ( leftIndexes.Length != 0 ) {
            leftGap = leftLines.Length - leftIndexes[leftCount - 1] - 1;
        }

        if ( rightIndexes.Length != 0 ) {
            rightGap = rightLines.Length - rightIndexes[rightCount - 1] - 1;
        }

        for ( int g = 0;
              g < leftGap || g < rightGap;
              g++ ) {
            if ( rightIndexes.Length == 0 ) {
                result.Add( new ComparisonString2( "",
                                                   null ) );
            }
            else if ( leftIndexes.Length == 0 ) {
                result.Add( new ComparisonString2( null,
                                                   "" ) );
            }
            else {
                result.Add( new ComparisonString2( "",
                                                   "" ) );
            }
        }

        return result;
    }

    /// <summary>
    /// Merges one left row into links by trying the right lines of its hash run from
    /// boundaries[index] onward, in ascending order, until IsLast. For each column it finds the
    /// longest chain ending before that column; if the next chain ends past it, a candidate
    /// extending that chain is prepared. The candidate is written back only when a later column
    /// replaces it or at the end, so later columns of the same row cannot build on a candidate from
    /// this row.
    /// </summary>
    private static void AddCandidate( DiffLink[] links,
                                      ref int count,
                                      int row,
                                      LineBoundary[] boundaries,
                                      int index ) {
        // low only moves forward as candidates are placed; searching from low onward works because
        // the columns rise.
        int low = 0;
        DiffLink candidate = links[0];
        while ( true ) {
            int column = boundaries[index].LineNumber;
            // Searches links[low..count] by Column; after the adjustment below, found is the last
            // slot whose Column is below the current one.
            int found = Array.BinarySearch<DiffLink>( links,
                                                      low,
                                                      count - low + 1,
                                                      new DiffLink( -1,
                                                                    column,
                                                                    null ),
                                                      new DiffLinkComparer() );
            if ( found >= 0 ) {
                found--;
            }
            else {
                found = ~found - 1;
            }

            if ( found >= low & found <= count && links[found].Column < column && links[found + 1].Column >= column ) {
                if ( links[found + 1].Column > column ) {
                    links[low] = candidate;
                    low = found + 1;
                    candidate = new DiffLink( row,
                                              column,
                                              links[found] );
                }

                // A candidate one past the longest chain makes the chain grow: the fence moves up
                // a slot and count grows. Larger columns cannot do better, so the loop stops.
                if ( found == count ) {
                    links[count + 2] = links[count + 1];
                    count = count + 1;
                    break;
                }
            }

            if ( boundaries[index].IsLast ) {
                break;
            }

            index++;
        }

        // Stores the last pending candidate; when nothing was placed, this writes links[0] back
        // onto itself.
        links[low] = candidate;
    }

    /// <summary>
    /// Pairs the 1-based left range leftStart..leftEnd with the right range rightStart..rightEnd
    /// row by row, then lists the longer side's leftovers against -1. For example, left 2..3 and
    /// right 2..4 give (1,1), (2,2) and (-1,3) as 0-based positions. When both ranges are empty,
    /// nothing is added.
    /// </summary>
    private static void AddUnmatched( int leftStart,
                                      int leftEnd,
                                      int rightStart,
                                      int rightEnd,
                                      ICollection<int> leftPositions,
                                      ICollection<int> rightPositions ) {
        while ( leftStart <= leftEnd || rightStart <= rightEnd ) {
            if ( leftStart <= leftEnd && rightStart <= rightEnd ) {
                leftPositions.Add( leftStart - 1 );
                rightPositions.Add( rightStart - 1 );
            }
            else if ( rightStart > rightEnd ) {
                leftPositions.Add( leftStart - 1 );
                rightPositions.Add( -1 );
            }
            else {
                leftPositions.Add( -1 );
                rightPositions.Add( rightStart - 1 );
            }

            leftStart++;
            rightStart++;
        }
    }

    public static string[] SplitLines( string text ) {
        return SplitLines( text, false );
    }

    /// <summary>
    /// Splits on CRLF, CR or LF. With includeLineEndings each line keeps its terminator: extra
    /// covers the CR or LF and length++ covers the LF of CRLF, so "a\r\nb" gives "a\r\n" and "b",
    /// or "a" and "b" without endings. Empty middle lines are kept, a trailing terminator adds no
    /// empty last line, and empty text gives an empty array.
    /// </summary>
    public static string[] SplitLines( string text,
                                       bool includeLineEndings ) {
        IList<string> list = new List<string>();
        int start = 0;
        int extra = 0;
        if ( includeLineEndings ) {
            extra = 1;
        }

        int i;
        for ( i = 0; i < text.Length; i++ ) {
            if ( text[i] == '\r' ) {
                int length = i - start;
                if ( i + 1 < text.Length && text[i + 1] == '\n' ) {
                    i++;
                    if ( includeLineEndings ) {
                        length++;
                    }
                }

                list.Add( text.Substring( start,
                                          length + extra ) );
                start = i + 1;
            }
            else if ( text[i] == '\n' ) {
                list.Add( text.Substring( start,
                                          i - start + extra ) );
                start = i + 1;
            }
            else if ( i == text.Length - 1 ) {
                list.Add( text.Substring( start,
                                          text.Length - start ) );
            }
        }

        string[] lines = new string[list.Count];
        list.CopyTo( lines, 0 );
        return lines;
    }

    /// <summary>
    /// Sort key for right lines: hash first, then line number, so runs of equal hash stay in line
    /// order.
    /// </summary>
    private class LineHash : IComparable<LineHash> {
        public readonly int LineNumber;
        public readonly int HashCode;

        public LineHash( int lineNumber,
                         int hashCode ) {
            this.LineNumber = lineNumber;
            this.HashCode = hashCode;
        }

        public int CompareTo( LineHash other ) {
            if ( other == null ) {
                return 1;
            }

            if ( HashCode < other.HashCode ) {
                return -1;
            }

            if ( HashCode > other.HashCode ) {
                return 1;
            }

            if ( LineNumber < other.LineNumber ) {
                return -1;
            }

            if ( LineNumber > other.LineNumber ) {
                return 1;
            }

            return 0;
        }
    }

    private class LineBoundary {
        public readonly int LineNumber;
        public readonly bool IsLast;

        public LineBoundary( int lineNumber,
                             bool last ) {
            this.LineNumber = lineNumber;
            this.IsLast = last;
        }
    }

    /// <summary>
    /// A node of a match chain: Row is the 1-based left position, Column the 1-based right
    /// position, and Previous the node it extends, down to the zero sentinel.
    /// </summary>
    private class DiffLink {
        public readonly int Row;
        public readonly int Column;
        public readonly DiffLink Previous;

        public DiffLink( int row,
                         int column,
                         DiffLink candidate ) {
            this.Row = row;
            this.Column = column;
            this.Previous = candidate;
        }
    }

    /// <summary>
    /// Compares hashes only, so BinarySearch can match an entry with any line number.
    /// </summary>
    private class LineHashComparer : IComparer<LineHash> {
        public int Compare( LineHash x,
                            LineHash y ) {
            if ( x.HashCode < y.HashCode ) {
                return -1;
            }

            if ( x.HashCode > y.HashCode ) {
                return 1;
            }

            return 0;
        }
    }

    private class DiffLinkComparer : IComparer<DiffLink> {
        public int Compare( DiffLink x,
                            DiffLink y ) {
            if ( x.Column < y.Column ) {
                return -1;
            }

            if ( x.Column > y.Column ) {
                return 1;
            }

            return 0;
        }
    }

    /// <summary>
    /// One output row. A null side means the row has no line on that side, while an empty string
    /// marks a filler row.
    /// </summary>
    public class ComparisonString2 {
        private readonly string leftString;
        private readonly string rightString;
        private bool different;

        public ComparisonString2() {
        }

        /// <summary>
        /// Different is plain ordinal inequality: two empty filler strings are equal, while an
        /// empty string and null differ.
        /// </summary>
        public ComparisonString2( string leftString,
                                  string rightString ) {
            this.leftString = leftString;
            this.rightString = rightString;
            this.different = this.leftString != this.rightString;
        }

        public ComparisonString2( string leftString,
                                  string rightString,
                                  bool ignoreWhiteSpace,
                                  bool caseSensitive ) {
            this.leftString = leftString;
            this.rightString = rightString;
            // Different is true when either side is missing or the normalized texts differ.
            this.different = leftString == null || rightString == null ||
                             Normalize( this.leftString,
                                        ignoreWhiteSpace,
                                        caseSensitive ) !=
                             Normalize( this.rightString,
                                        ignoreWhiteSpace,
                                        caseSensitive );
        }

        public string LeftString {
            get { return this.leftString; }
        }

        public string RightString {
            get { return this.rightString; }
        }

        public virtual bool Different {
            get { return this.different; }
            set { this.different = value; }
        }

        public bool HasLeftString {
            get { return !( this.leftString == null ); }
        }

        public bool HasRightString {
            get { return !( this.rightString == null ); }
        }
    }

    [Obsolete( "Please use List<ComparisonString> instead" )]
    public class ComparisonStringList : List<ComparisonString2> {
        [Obsolete( "Please use AddRange instead" )]
        public void AddComparisons( IEnumerable<ComparisonString2> comparisons ) {
            AddRange( comparisons );
        }
    }
}
