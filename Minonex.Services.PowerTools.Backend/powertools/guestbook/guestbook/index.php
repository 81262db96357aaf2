<?php
require 'config.php';
if ($_SERVER['REQUEST_METHOD'] === 'POST' && trim($_POST['text'] ?? '') !== '') {
	file_put_contents($entries_file, date('c') . "\t" . str_replace(["\r", "\n"], ' ', $_POST['text']) . "\n", FILE_APPEND | LOCK_EX);
}
$entries = file_exists($entries_file) ? file($entries_file, FILE_IGNORE_NEW_LINES) : [];
?>
<!DOCTYPE html>
<html><head><title><?= htmlspecialchars($title) ?></title></head>
<body>
<h1><?= htmlspecialchars($title) ?></h1>
<form method="post"><textarea name="text"></textarea><button>Sign</button></form>
<?php foreach (array_reverse($entries) as $e) { [$when, $text] = explode("\t", $e, 2); ?>
<p><small><?= htmlspecialchars($when) ?></small><br><?= htmlspecialchars($text) ?></p>
<?php } ?>
<?php if ($admin_email !== '') { ?><address><?= htmlspecialchars($admin_email) ?></address><?php } ?>
</body></html>
