using System;
using GalaSoft.MvvmLight;
using IFILCKNFNOFKLCOOLIGGBALHPALNNFLKFKLC;
using LeptonUI.ViewModel;

namespace JHDKOOKBLCPBCFAOMPAMBMHHHEFLPEMBPEDD
{
    class CompressProgressViewModel : ViewModelBase
    {

        private WindowsConfigCompressViewModel configViewModel;
        private OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.DCKKJENMPKNPBDLAJPIPJFLMHPAMJPJGPFNL compressor;
        private DateTime startTime;

        public event OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.GJJGHPJJKGOPHGDHDPMEMCMKHOBLOBGKHFPB OperationFinished;

        public CompressProgressViewModel(WindowsConfigCompressViewModel viewModel)
        {
            KAHLFFCLNBDHOOEMBMNJCPIJCAIPEHGLJFJF.APNHFGCNKACPCKFEFBLGJIAAEJGPCNOEIIFK();

            // Every display field starts empty, so bindings show blanks until the first progress
            // event.
            CurrentFile = OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.LOBMDNPEIHNELMNAJEKLLILPNNECEJPNLECG.IMCAGELOAGMPCNFHFEOAOHANHPBBKCLOHKBG("");
            Progress = "";
            IntProgress = "";
            Ratio = "";
            Estimated = "";
            Compressed = "";
            Uncompressed = "";

            configViewModel = viewModel;            
        }
        
        private string currentFile;
        public string CurrentFile {
            get {
                return currentFile;
            }
            set {
                Set ("CurrentFile", ref currentFile, value);
            }
        }
        private string progress;
        public string Progress {
            get {
                return progress;
            }
            set {
                Set ("Progress", ref progress, value);
            }
        }
        private string intProgress;
        public string IntProgress
        {
            get
            {
                return intProgress;
            }
            set
            {
                Set("IntProgress", ref intProgress, value);
            }
        }
        private string ratio;
        public string Ratio
        {
            get
            {
                return ratio;
            }
            set
            {
                Set("Ratio", ref ratio, value);
            }
        }

        private string estimated;
        public string Estimated
        {
            get
            {
                return estimated;
            }
            set
            {
                Set("Estimated", ref estimated, value);
            }
        }

        private string compressed;
        public string Compressed
        {
            get
            {
                return compressed;
            }
            set
            {
                Set("Compressed", ref compressed, value);
            }
        }
        private string uncompressed;
        public string Uncompressed
        {
            get
            {
                return uncompressed;
            }
            set
            {
                Set("Uncompressed", ref uncompressed, value);
            }
        }
        
        public string OperationType {
            get {
                if (!configViewModel.OperationIsCompress)
                    return OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.LOBMDNPEIHNELMNAJEKLLILPNNECEJPNLECG.IMCAGELOAGMPCNFHFEOAOHANHPBBKCLOHKBG("Decompression");
                else
                    return OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.LOBMDNPEIHNELMNAJEKLLILPNNECEJPNLECG.IMCAGELOAGMPCNFHFEOAOHANHPBBKCLOHKBG("Compression ");
            }
        }

        public void Start()
        {
            // The estimate measures from here, so calling Start again restarts the clock.
            startTime = DateTime.Now;

            // Each Start creates a new instance, and Abort acts on the latest one, so Start must
            // run before Abort.
            compressor = new OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.DCKKJENMPKNPBDLAJPIPJFLMHPAMJPJGPFNL();

            // Handlers are attached before the operation starts, so events raised during the start
            // call itself still arrive.
            compressor.JHBOCMGKPKCFGBGCDLAMBKGDJIDBGAFKJLFN += progchanged;
            compressor.NCHHPBHIEFPDJGDKLKMHKBPPPHICGEEJJMNB += donecompress;

            if (configViewModel.OperationIsCompress)
            {
                compressor.FHOIGDFJHBGJELGDKAAJMHMAGMMFCADIPOJI(configViewModel.SourceFolder, configViewModel.CompressSubFolders, configViewModel.DeleteSource, configViewModel.TargetFolder);
            }
            else
            {
                compressor.JLICGCKBAFBHLJFLLADLFIIGLABJHCJDEJPC(configViewModel.SourceFolder, configViewModel.CompressSubFolders, configViewModel.DeleteSource, configViewModel.TargetFolder);
            }
        }

        void donecompress(OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.KIKDFJNAGNMGCHAPGNMLAEKDLABKIGFJIJLA e)
        {
            string rp;
            if (e.Success)
            {
                // A successful run whose CurrentPositionTarget is zero gets the zip-file wording
                // in either direction.
                if (e.OMCBKOPAODCLNPKPNGHBDIHPNKIGFOLBADCE.CurrentPositionTarget == 0)
                {
                    if (configViewModel.OperationIsCompress)
                        rp = OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.LOBMDNPEIHNELMNAJEKLLILPNNECEJPNLECG.IMCAGELOAGMPCNFHFEOAOHANHPBBKCLOHKBG("Compression (decompress zip-file) successfully completed.");
                    else
                        rp = OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.LOBMDNPEIHNELMNAJEKLLILPNNECEJPNLECG.IMCAGELOAGMPCNFHFEOAOHANHPBBKCLOHKBG("Decompression (unpack the target file to its subfolder) successfully completed.");
                }
                else
                {
                    if (configViewModel.OperationIsCompress)
                        rp = OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.LOBMDNPEIHNELMNAJEKLLILPNNECEJPNLECG.IMCAGELOAGMPCNFHFEOAOHANHPBBKCLOHKBG("Compression successfully completed.");
                    else
                        rp = OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.LOBMDNPEIHNELMNAJEKLLILPNNECEJPNLECG.IMCAGELOAGMPCNFHFEOAOHANHPBBKCLOHKBG("Decompression successfully completed.");
                }
                OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.LOBMDNPEIHNELMNAJEKLLILPNNECEJPNLECG.ShowMessage(rp, "", false, false, null);
            }
            else
            {
                if (configViewModel.OperationIsCompress)
                    rp = OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.LOBMDNPEIHNELMNAJEKLLILPNNECEJPNLECG.IMCAGELOAGMPCNFHFEOAOHANHPBBKCLOHKBG("Compression aborted, the destination drive could have been full.") + ": ";
                else
                    rp = OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.LOBMDNPEIHNELMNAJEKLLILPNNECEJPNLECG.IMCAGELOAGMPCNFHFEOAOHANHPBBKCLOHKBG("Decompression aborted, please check the input and (if selecting a zip file) make sure the target folder is accessible/writeable/leptonized.") + ": ";
                // The failure message ends with CurrentPositionSource after the colon.
                rp += e.CurrentPositionSource;
                OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.LOBMDNPEIHNELMNAJEKLLILPNNECEJPNLECG.ShowMessage(rp, "", false, true, null);
            }
            // Raised after the message on both success and failure. The null check covers the case
            // with no subscriber.
            if (OperationFinished != null)
                OperationFinished(this);
        }

        void progchanged(OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.CGMALJJKCBKFDLPFANIEJHFHBMHJELGKPMKE e)
        {
            CurrentFile = e.SourceFileName;
            // Position and target are joined with a bar, e.g. "3 | 10".
            Progress = e.CurrentPosition.ToString() + " | " + e.CurrentPositionTarget.ToString();

            float r;

            // With no source bytes yet the ratio shows 0.0% instead of an infinite or NaN value
            // from float division.
            if (e.SourceSize > 0)
                r = (((float)e.TargetSize / (float)e.SourceSize) * 100.0f);
            else
                r = 0;
            Compressed = OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.LOBMDNPEIHNELMNAJEKLLILPNNECEJPNLECG.IMCAGELOAGMPCNFHFEOAOHANHPBBKCLOHKBG("Compressed") + ": " + OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.LOBMDNPEIHNELMNAJEKLLILPNNECEJPNLECG.AEOCCMAHHPJJPPHOCMHHFOABPJINMKFIBPGN(e.TargetSize);
            Uncompressed = OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.LOBMDNPEIHNELMNAJEKLLILPNNECEJPNLECG.IMCAGELOAGMPCNFHFEOAOHANHPBBKCLOHKBG("Uncompressed") + ": " + OLEOLBNHCCDDELIAAJIGIHEGEBNNKABMCOEE.LOBMDNPEIHNELMNAJEKLLILPNNECEJPNLECG.AEOCCMAHHPJJPPHOCMHHFOABPJINMKFIBPGN(e.SourceSize);

            Ratio = r.ToString("F1") + "%";

            // Percent of the whole run by bytes: 250 of 1000 gives "25". The int cast truncates,
            // so 99.9 shows as 99.
            IntProgress = ((int)(((float)e.SourceSize / (float)e.TotalSourceSize) * 100)).ToString();
     
            TimeSpan ts = DateTime.Now - startTime;
            // Remaining time scales elapsed time by bytes left over bytes done: 30 s elapsed with
            // 250 of 1000 bytes done gives 750 * 30000 / 250 = 90000 ms, shown as 00:01:30.
            TimeSpan result = new TimeSpan(0, 0, 0, 0, (int)(((e.TotalSourceSize - e.SourceSize) * ts.TotalMilliseconds) / (e.SourceSize)));
            // Milliseconds are dropped, so the display changes at most once per second and any
            // estimate under one second counts as zero below.
            TimeSpan ts2 = new TimeSpan(result.Days, result.Hours, result.Minutes, result.Seconds, 0);

            // A zero estimate clears the field rather than showing 00:00:00.
            if (ts2.TotalSeconds > 0)           
                Estimated = ts2.ToString("hh\\:mm\\:ss");
                else
                Estimated = "";
        }

        public void Abort()
        {
            compressor.IOBBCPDPCBKNNBDKIHGDMNMEEBNCEGNOPFFB();
        }

    }
}
