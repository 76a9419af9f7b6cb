/*
 * Finds markers made of four line intersections, working on the lines and circles already
 * extracted from the image. ExecuteRecognition drops intersections lying inside any circle and
 * keeps only those whose two lines each take part in exactly two remaining intersections. It then
 * records the three nearest neighbours of each survivor and merges intersections whose neighbour
 * sets are all mutual into four-member groups. Each valid group becomes a marker if every line's
 * endpoints sit roughly symmetrically around the group's centre. The helper structs are value
 * types, so copies taken from arrays or lists are written back after they change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using norraRia.easyMarker.Processing.UI;
using norraRia.easyMarker.Processing.ImageProcessor;
using norraRia.easyMarker.Interop;
using norraRia.easyMarker.Model;
using System.Xml;

namespace norraRia.easyMarker.Processing.MarkerTypeRecognizer
{
    public partial class CrossOnlyMarkerTypeRecognizer
    {
        /// <summary>
        /// Holds the three nearest other intersections of one intersection as (squared distance,
        /// index) pairs; an index of -1 marks an empty slot.
        /// </summary>
        struct closestIntersectionsInfo
        {
            public Tuple<double, int>[] ClosestIntersections;
            public int ThisIndex;

            /// <summary>
            /// All three slots start empty with distance double.MaxValue, and ThisIndex stays -1
            /// until the caller assigns it.
            /// </summary>
            public static closestIntersectionsInfo Create()
            {
                closestIntersectionsInfo ret = new closestIntersectionsInfo();
                ret.ClosestIntersections = new Tuple<double,int>[3];
                for( int i = 0; i < ret.ClosestIntersections.Length; i++ )
                    ret.ClosestIntersections[i] = new Tuple<double,int>(double.MaxValue, -1);
                ret.ThisIndex = -1;
                return ret;
            }

            /// <summary>
            /// True only once all three slots hold an index, which needs at least four final
            /// intersections.
            /// </summary>
            public bool HasAllNeighbours()
            {
                return ClosestIntersections.All(x => x.Item2 >= 0);
            }

            /// <summary>
            /// Fills the first empty slot if there is one; otherwise replaces the slot with the
            /// largest distance when dist is smaller. For example, with distances 4, 9 and 1
            /// stored, dist 5 replaces the 9 and returns true, while dist 10 changes nothing and
            /// returns false.
            /// </summary>
            public bool TrySetClosestIntersection( double dist, int idx )
            {
                bool set = false;
                for (int c = 0; c < ClosestIntersections.Length; c++)
                {
                    if (ClosestIntersections[c].Item2 < 0)
                    {
                        ClosestIntersections[c] = new Tuple<double, int>(dist, idx);
                        set = true;
                        break;
                    }
                }
                if (set)
                    return true;

                int farthestIdx = -1;
                double maxLength = double.MinValue;
                for (int i = 0; i < ClosestIntersections.Length; i++)
                    if (farthestIdx < 0 || maxLength < ClosestIntersections[i].Item1)
                    {
                        farthestIdx = i;
                        maxLength = ClosestIntersections[i].Item1;
                    }

                if (dist < ClosestIntersections[farthestIdx].Item1)
                {
                    ClosestIntersections[farthestIdx] = new Tuple<double, int>(dist, idx);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Mutual means each side lists the other's ThisIndex among its own neighbours.
            /// </summary>
            public bool AreMutual( closestIntersectionsInfo other )
            {
                if( ClosestIntersections.Select( x => x.Item2 ).Contains(other.ThisIndex) )
                    if( other.ClosestIntersections.Select( y => y.Item2 ).Contains(ThisIndex) )
                        return true;
                return false;
            }
        };

        /// <summary>
        /// A candidate marker of four intersection indexes, with -1 marking unset entries. IsValid
        /// turns false as soon as any member's neighbourhood disagrees with the group.
        /// </summary>
        struct intersectionGroup
        {
            public int[] Indexes;
            public bool IsValid;

            public static intersectionGroup Create()
            {
                intersectionGroup ret = new intersectionGroup();
                ret.Indexes = new int[4];
                for (int i = 0; i < ret.Indexes.Length; i++)
                    ret.Indexes[i] = -1;
                ret.IsValid = true;
                return ret;
            }

            /// <summary>
            /// If any entry is still unset, the group is filled with firstIdx followed by the first
            /// three of otherIdxs. Otherwise firstIdx and every one of otherIdxs must already be
            /// members, or the group becomes invalid. This forces all four members to name the same
            /// set of intersections.
            /// </summary>
            public void SetIndexesAndValidate( int firstIdx, IEnumerable<int> otherIdxs )
            {
                if (Indexes.Any(x => x < 0))
                {
                    Indexes[0] = firstIdx;
                    for (int i = 1; i < Indexes.Length; i++)
                        Indexes[i] = otherIdxs.ElementAt(i - 1);
                }
                else 
                {
                    if (!Indexes.Contains(firstIdx))
                    {
                        IsValid = false;
                        return;
                    }
                    foreach (int idx in otherIdxs)
                    {
                        if (!Indexes.Contains(idx))
                        {
                            IsValid = false;
                            break;
                        }
                    }
                }
            }
        };

        struct intersectionGroupsList
        {
            public List<intersectionGroup> Groups;

            public static intersectionGroupsList Create()
            {
                intersectionGroupsList list = new intersectionGroupsList();
                list.Groups = new List<intersectionGroup>();
                return list;
            }

            /// <summary>
            /// Returns the first group already containing index, or appends a new group with index
            /// in slot 0. Because the struct is returned by value, retIndex lets the caller store
            /// changes back into Groups.
            /// </summary>
            public intersectionGroup AddOrGetGroupFor( int index, out int retIndex )
            {
                for (int c = 0; c < Groups.Count; c++)
                {
                    if (Groups[c].Indexes.Contains(index))
                    {
                        retIndex = c;
                        return Groups[c];
                    }
                }

                intersectionGroup newGroup = intersectionGroup.Create();
                newGroup.Indexes[0] = index;
                retIndex = Groups.Count;
                Groups.Add( newGroup );
                return newGroup;
            }
        };

        public override void ExecuteRecognition(MarkerRecognizerSettings settings, List<Marker> markers, ImageExtractedInformation extractedInfo)
        {
            cvLineInfo[] lines = extractedInfo.Lines;
            List<IntersectionInfo> intersections = findLinesIntersectionsInfos( lines );
            if( intersections.Count == 0 )
                return;

            // discard the intersections that belong to the circles
            List<IntersectionInfo> remainingIntersections = new List<IntersectionInfo>();
            foreach (var intr in intersections)
            {
                bool belongsToCircle = false;
                foreach (var circle in extractedInfo.Circles)
                {
                    if (isInCircle(circle, intr.Intersection))
                    {
                        belongsToCircle = true;
                        break;
                    }
                }

                if( ! belongsToCircle )
                    remainingIntersections.Add( intr );
            }

            // lineCount[i] counts how many remaining intersections involve line i.
            int[] lineCount = new int[lines.Length];
            for (int c = 0; c < lineCount.Length; c++)
                lineCount[c] = 0;
            foreach (var intr in remainingIntersections)
            {
                ++lineCount[intr.FirstIdx];
                ++lineCount[intr.SecondIdx];
            }

            List<IntersectionInfo> finalIntersections = new List<IntersectionInfo>();
            foreach (var intr in remainingIntersections)
            {
                // An intersection survives only when both its lines cross exactly two others after
                // the circle filter. For example, with four lines where each crosses two of the
                // others, every crossing passes, while a line crossing three others removes all
                // three of its crossings.
                if (lineCount[intr.FirstIdx] == 2 && lineCount[intr.SecondIdx] == 2)
                    finalIntersections.Add(intr);
            }

            // for each intersection keep the 3 closest other intersections
            closestIntersectionsInfo[] closestIntersections = new closestIntersectionsInfo[finalIntersections.Count];
            for (int i = 0; i < closestIntersections.Length; i++)
            {
                closestIntersectionsInfo curInfo = closestIntersectionsInfo.Create();
                curInfo.ThisIndex = i;
                closestIntersections[i] = curInfo;
            }
            for( int c1 = 0; c1 < finalIntersections.Count; c1++ )
            {
                IntersectionInfo intr1 = finalIntersections[c1];
                closestIntersectionsInfo info1 = closestIntersections[c1];
                for (int c2 = c1 + 1; c2 < finalIntersections.Count; c2++)
                {
                    IntersectionInfo intr2 = finalIntersections[c2];
                    closestIntersectionsInfo info2 = closestIntersections[c2];
                    // Squared distances give the same nearest-neighbour order as real distances,
                    // without a square root.
                    double dist = (intr1.Intersection - intr2.Intersection).LengthSquared;
                    // Each pair is visited once with c2 > c1, so both sides are offered the same
                    // distance here.
                    info1.TrySetClosestIntersection(dist, c2);
                    info2.TrySetClosestIntersection(dist, c1);
                    // Writing the copies back keeps the array in step with any change made to the
                    // structs.
                    closestIntersections[c1] = info1;
                    closestIntersections[c2] = info2;
                }
            }

            // get all groups of closest intersections
            intersectionGroupsList groups = intersectionGroupsList.Create();
            for (int c1 = 0; c1 < closestIntersections.Length; c1++)
            {
                closestIntersectionsInfo info = closestIntersections[c1];
                // Intersections with fewer than three neighbours can't belong to a group and are
                // skipped.
                if (info.HasAllNeighbours())
                {
                    int groupIdx;
                    intersectionGroup curGroup = groups.AddOrGetGroupFor(c1, out groupIdx);
                    // A group already invalidated by an earlier member is left untouched.
                    if (curGroup.IsValid)
                    {
                        foreach (var toOtherInfo in info.ClosestIntersections)
                        {
                            closestIntersectionsInfo otherInfo = closestIntersections[toOtherInfo.Item2];
                            // If any of the three neighbours doesn't list this intersection back,
                            // the whole group is rejected.
                            if (!info.AreMutual(otherInfo))
                            {
                                curGroup.IsValid = false;
                                break;
                            }
                        }
                        if (curGroup.IsValid)
                            curGroup.SetIndexesAndValidate( c1, info.ClosestIntersections.Select( x => x.Item2 ) );

                        // curGroup is a copy, so without this store the IsValid change would be
                        // lost; index changes already reach the list through the shared Indexes
                        // array.
                        groups.Groups[groupIdx] = curGroup;
                    }
                }
            }

            // now prepare and add the markers
            foreach (var group in groups.Groups)
            {
                // Every valid group reaching this point has all four indexes set, because staying
                // valid means it passed through SetIndexesAndValidate.
                if (group.IsValid)
                {
                    // compute center
                    eMVector markerCenter = new eMVector(0.0, 0.0);
                    foreach (int idx in group.Indexes)
                    {
                        var intr = finalIntersections[idx];
                        markerCenter += intr.Intersection;
                    }
                    // The centre is the mean of the member intersections; for example, (0,0),
                    // (4,0), (4,4) and (0,4) give (2,2).
                    markerCenter = new eMVector(markerCenter.X / group.Indexes.Length, markerCenter.Y / group.Indexes.Length);
                    bool validMarker = true;
                    double avgDist = 0.0;
                    int numDistances = 0;
                    foreach (int idx in group.Indexes)
                    {
                        int firstLineIdx = finalIntersections[idx].FirstIdx;
                        int secondLineIdx = finalIntersections[idx].SecondIdx;

                        var firstLineFirstPt = new eMVector( lines[firstLineIdx].x1, lines[firstLineIdx].y1 );
                        var firstLineSecondPt = new eMVector( lines[firstLineIdx].x2, lines[firstLineIdx].y2 );
                        var secondLineFirstPt = new eMVector( lines[secondLineIdx].x1, lines[secondLineIdx].y1 );
                        var secondLineSecondPt = new eMVector( lines[secondLineIdx].x2, lines[secondLineIdx].y2 );

                        double firstLineLength = (firstLineFirstPt - firstLineSecondPt).Length;
                        double secondLineLength = (secondLineFirstPt - secondLineSecondPt).Length;

                        double distCenterFirstLine1 = (markerCenter - firstLineFirstPt).Length;
                        double distCenterFirstLine2 = (markerCenter - firstLineSecondPt).Length;
                        double distCenterSecondLine1 = (markerCenter - secondLineFirstPt).Length;
                        double distCenterSecondLine2 = (markerCenter - secondLineSecondPt).Length;

                        // Each line's two endpoints must lie at distances from the centre that
                        // differ by at most 30% of that line's length. For a line of length 10,
                        // distances 7 and 4 pass with a difference of 3, while 7.5 and 4 fail.
                        if (Math.Abs(distCenterFirstLine1 - distCenterFirstLine2) > firstLineLength*0.3 || Math.Abs(distCenterSecondLine1 - distCenterSecondLine2) > secondLineLength*0.3)
                        {
                            validMarker = false;
                            break;
                        }
                        // The four endpoint distances of each member accumulate, so the marker's
                        // size is their mean over 16 distances for a full group.
                        avgDist += distCenterFirstLine1 + distCenterFirstLine2 + distCenterSecondLine1 + distCenterSecondLine2;
                        numDistances += 4;
                    }

                    if (validMarker)
                    {
                        MarkerData markerData = new MarkerData(markerCenter, avgDist / numDistances);
                        addMarkerData(markerData, settings, markers);
                    }
                }
            }
        }
    }
}
